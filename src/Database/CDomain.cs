namespace SELDAREX_Database
{
    /// <summary>
    /// A domain.
    /// </summary>
    public class CDomain : CEntity
    {
        public string Name { get; set; }
    }
}
