/*
 * Configures Code First migrations for the SQL Server Compact context: automatic migrations are
 * off, so schema changes need explicit migration classes, and Seed adds nothing, leaving the
 * default user to DbInitializer.SeedIfEmpty.
 */
using Bravinex.Communicator.DAL.Concrete;
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.SqlServerCompact;

namespace Bravinex.Communicator.DAL.Migrations
{
    public class IdCount
    {
        public int ConversationId { get; set; }
        public int Count { get; set; }
        public DateTime LastInteraction { get; set; }
    }

    public sealed class Configuration : DbMigrationsConfiguration<SqlCeMessengerContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            AutomaticMigrationDataLossAllowed = true;
            // New migrations are scaffolded into the project's Migrations folder.
            MigrationsDirectory = "Migrations";
        }

        protected override void Seed(SqlCeMessengerContext context)
        {
        }
    }
}
