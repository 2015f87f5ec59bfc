/*
 * Seeds the default global administrator: as a CreateDatabaseIfNotExists initializer, its Seed
 * runs when the database is first created, and SeedIfEmpty lets callers run that same Seed on an
 * existing database that has no users, then saves.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Migrations;
using System;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.SqlServerCompact;
using System.Data.SqlClient;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class DbInitializer : CreateDatabaseIfNotExists<MessengerContext>
    {
        #region Public
        /// <summary>
        /// Gives a database without users the default administrator, as a newly created database
        /// gets; the migrations create the database without it.
        /// </summary>
        public static void SeedIfEmpty(MessengerContext context)
        {
            // Any existing user, administrator or not, skips seeding.
            if (!context.Users.Any())
            {
                new DbInitializer().Seed(context);
                // Seed only stages the new user in the context; without this save nothing reaches
                // the database.
                context.SaveChanges();
            }
        }
        #endregion

        #region Protected

        protected override void Seed(MessengerContext context)
        {           
            // UserId is a fresh GUID string on each call, so each seeding creates a distinct user
            // record.
            context.Users.Add(             
                new EFLocalUser
                {
                    UserId = Guid.NewGuid().ToString(),
                    Name = "admin",
                    Password = "admin",
                    DisplayName = "domyślny administrator",
                    Group = CommunicatorGroup.GlobalAdmin,
                    IsActive = true,
                    WebPage = "http://vendor-site.example/"
                }
            );
            base.Seed(context);
        }

        #endregion
    }
}
