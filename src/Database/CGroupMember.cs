namespace SELDAREX_Database
{
    /// <summary>
    /// A contact's membership of a group.
    /// </summary>
    public class CGroupMember : CEntity
    {
        public string GroupGuid { get; set; }
        public string ContactGuid { get; set; }
    }
}
