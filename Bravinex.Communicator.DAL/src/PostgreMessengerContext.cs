using System.Data.Entity;

namespace Bravinex.Communicator.DAL
{
    /// <summary>
    /// MessengerContext class variaton uses the connection string named
    /// DataContextPostgre. It also initializes the context with the
    /// MigrateDatabaseToLatestVersion initializer that migrates the database as needed.
    /// </summary>
    public class PostgreMessengerContext : Concrete.MessengerContext
    {
        /// <summary>
        /// Runs once per process before the first instance, so every PostgreMessengerContext is
        /// migrated with the PostgreMigrations configuration rather than the SqlCe one.
        /// </summary>
        static PostgreMessengerContext()
        {
            Database.SetInitializer<PostgreMessengerContext>(new MigrateDatabaseToLatestVersion<PostgreMessengerContext, PostgreMigrations.Configuration>());
        }

        public PostgreMessengerContext() : base("DataContextPostgre")
        {
            // Entities come back as plain objects and related data loads only when asked for
            // explicitly.
            this.Configuration.ProxyCreationEnabled = false;
            this.Configuration.LazyLoadingEnabled = false;
        }
    }
}
