using Bravinex.Communicator.DAL.Migrations;
using System.Data.Entity;

namespace Bravinex.Communicator.DAL
{
    /// <summary>
    /// MessangerContext class variation that uses the connection string named
    /// DataContext. It also initializes the context with the
    /// MigrateDatabaseToLatestVersion initializer that migrates the database as needed.
    /// </summary>
    public class SqlCeMessengerContext : Concrete.MessengerContext
    {
        /// <summary>
        /// Registered once per process per context type, keeping SqlCe migrations separate from the
        /// PostgreSQL ones.
        /// </summary>
        static SqlCeMessengerContext()
        {
            // Use MigrateDatabaseToLatestVersion instead of custom IDatabaseInitializer.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<SqlCeMessengerContext, Configuration>());
        }


        /// <summary>
        /// The connection string named DataContext must exist in the configuration file.
        /// </summary>
        public SqlCeMessengerContext()
            : base("DataContext")
        {
        }
    }
}
