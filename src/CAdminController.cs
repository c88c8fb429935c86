namespace ElvoLix
{
    using System.Linq;
    using SELDAREX_Constants;
    using SELDAREX_Context;
    using SELDAREX_Database;

    public class CAdminController
    {
        /// <summary>
        /// Gets the guids of the groups that a contact belongs to.
        /// </summary>
        /// <param name="guidUser">The guid of user.</param>
        /// <returns>The guids of groups, empty when none.</returns>
        public string[] GetGroupsGuidsByUser(string guidUser)
        {
            return CContext.Database.Queryable<CGroupMember>().Where( m => m.ContactGuid == guidUser ).Select( m => m.GroupGuid ).ToArray();
        }

        /// <summary>
        /// Gets the guid and name of each contact, group or domain among the guids.
        /// </summary>
        /// <param name="guidType">The kind of the guids.</param>
        /// <param name="guids">The guids.</param>
        public CMiniData[] GetMiniData(EGuidType guidType, string[] guids)
        {
            switch (guidType)
            {
                case EGuidType.User:
                    return CContext.Database.Queryable<CContact>().Where( c => guids.Contains( c.Guid ) )
                        .Select( c => new CMiniData() { Guid = c.Guid, Label = c.Name } ).ToArray();
                case EGuidType.Group:
                    return CContext.Database.Queryable<CGroup>().Where( g => guids.Contains( g.Guid ) )
                        .Select( g => new CMiniData() { Guid = g.Guid, Label = g.Name } ).ToArray();
                default:
                    return CContext.Database.Queryable<CDomain>().Where( d => guids.Contains( d.Guid ) )
                        .Select( d => new CMiniData() { Guid = d.Guid, Label = d.Name } ).ToArray();
            }
        }
    }
}
