namespace SELDAREX_Database
{
    /// <summary>
    /// A group of contacts of a domain.
    /// </summary>
    public class CGroup : CEntity
    {
        public string DomainGuid { get; set; }
        public string Name { get; set; }
    }
}
