/*
 * Sets up Entity Framework code-first migrations for PostgreMessengerContext, read from the
 * PostgreMigrations folder, with no seed data.
 */
namespace Bravinex.Communicator.DAL.PostgreMigrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    public sealed class Configuration : DbMigrationsConfiguration<PostgreMessengerContext>
    {
        public Configuration()
        {
            // Model changes then need an explicitly added migration before the database can be
            // updated.
            AutomaticMigrationsEnabled = false;
            MigrationsDirectory = @"PostgreMigrations";
        }

        /// <summary>
        /// Left empty, so updates insert no rows.
        /// </summary>
        protected override void Seed(PostgreMessengerContext context)
        {
        }
    }
}
