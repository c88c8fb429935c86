namespace SELDAREX_Database
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// A stored row, keyed by its guid.
    /// </summary>
    public abstract class CEntity
    {
        [Key]
        public string Guid { get; set; }
    }
}
