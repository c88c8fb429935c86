namespace SELDAREX_Database
{
    /// <summary>
    /// A user of a domain.
    /// </summary>
    public class CContact : CEntity
    {
        public string DomainGuid { get; set; }
        public string Name { get; set; }
    }
}
