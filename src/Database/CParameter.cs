namespace SELDAREX_Database
{
    /// <summary>
    /// A parameter with its install default.
    /// </summary>
    public class CParameter : CEntity
    {
        public string ApplicationGuid { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public int Level { get; set; }
        public string DefaultValue { get; set; }
    }
}
