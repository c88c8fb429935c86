namespace SELDAREX_Database
{
    /// <summary>
    /// A session token (its Guid) of a contact.
    /// </summary>
    public class CToken : CEntity
    {
        public string ContactGuid { get; set; }
    }
}
