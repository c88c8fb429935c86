namespace ElvoLix
{
    using System.Linq;
    using SELDAREX_Context;
    using SELDAREX_Database;

    public class CTokensController
    {
        /// <summary>
        /// Gets the contact that a session token belongs to.
        /// </summary>
        /// <param name="guidToken">The guid token of user.</param>
        /// <param name="flag">Kept from the callers; no caller shows its meaning.</param>
        /// <returns>The contact, or null for an unknown token.</returns>
        public CContact GetUserByToken(string guidToken, bool flag)
        {
            string guidContact = CContext.Database.Queryable<CToken>().Where( t => t.Guid == guidToken ).Select( t => t.ContactGuid ).FirstOrDefault();
            return CContext.Database.Queryable<CContact>().FirstOrDefault( c => c.Guid == guidContact );
        }
    }
}
