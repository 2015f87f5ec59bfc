using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.DAL.Concrete;
using System.Data.Entity;
using Xunit;

namespace Bravinex.Tests.Data
{
    /// <summary>
    /// Starts every database test from empty databases: the server's (DataContextPostgre) and the
    /// SQL Server Compact one (DataContext), both named in App.config; the repositories then work
    /// on PostgreSQL as the server has them.
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            Database.Delete("DataContextPostgre");
            Database.Delete("DataContext");
            MessengerContextFactory.Initialize(Provider.PostgreSql);
        }

        public static EFUser AddUser(string name, EFUser user = null)
        {
            user = user ?? new EFLocalUser();
            user.Name = name;
            user.DisplayName = name.ToUpper();
            user.IsActive = true;
            using (var users = new EFUserRepository())
            {
                users.Add(user);
            }
            return user;
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
