/*
 * Maps each entity type to a SQLite table through its DbSet. CDatabase builds a new context for
 * each call, and EnsureCreated builds the tables from these sets, so an entity without a set here
 * cannot be queried through Set<T>.
 */
namespace SELDAREX_Database
{
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// The SQLite schema of the stored entities.
    /// </summary>
    public class CDatabaseContext : DbContext
    {
        private readonly string connectionString;

        public CDatabaseContext(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbSet<CParameter> Parameters { get; set; }
        public DbSet<CTargetedParameter> TargetedParameters { get; set; }
        public DbSet<CContact> Contacts { get; set; }
        public DbSet<CGroup> Groups { get; set; }
        public DbSet<CGroupMember> GroupMembers { get; set; }
        public DbSet<CDomain> Domains { get; set; }
        public DbSet<CToken> Tokens { get; set; }

        /// <summary>
        /// The provider is set only here, since no options reach the base constructor.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(this.connectionString);
        }
    }
}
