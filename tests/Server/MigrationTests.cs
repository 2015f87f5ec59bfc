using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Bravinex.Tests.Server
{
    /// <summary>
    /// The move of the data from the SQL Server Compact database to PostgreSQL, on a server of its
    /// own: it replaces the whole database.
    /// </summary>
    [Collection("Migration server")]
    public class MigrationTests
    {
        private readonly MigrationServerFixture server;

        public MigrationTests(MigrationServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void TheCompactDatabasesRowsReplaceThePostgreSqlOnesAndNewRowsGetNewKeys()
        {
            var admin = server.Admin();
            var adminId = admin.GetMySelf().UserId;
            // The first run makes the compact database's tables and empties PostgreSQL's.
            admin.MigrateDataFromSqlCeToPostgreSql();
            const string addUser = @"INSERT INTO dbo.""EFUser"" (""UserId"", ""Name"", ""Password"", ""Group"", ""IsActive"", ""IsDeleted"", ""Discriminator"")
                VALUES (@p0, @p1, @p1, @p2, true, false, 'EFLocalUser')";
            ServerFixture.Execute(server.ServerSqlCe, addUser, adminId, "admin", (int)CommunicatorGroup.GlobalAdmin);
            ServerFixture.Execute(server.ServerSqlCe, addUser, "3f1c6f0e-0000-4000-8000-000000000001", "compact-user", (int)CommunicatorGroup.Normal);
            ServerFixture.Execute(server.ServerSqlCe, @"INSERT INTO dbo.""EFWelcomeMessage"" (""MessageId"", ""Title"", ""IsActive"", ""Date"", ""Author_UserId"")
                VALUES (5, 'Z bazy kompaktowej', true, now(), @p0)", adminId);

            admin.MigrateDataFromSqlCeToPostgreSql();

            var users = ServerFixture.Scalar(server.ServerPostgre, @"SELECT string_agg(""Name"", ',' ORDER BY ""Name"") FROM dbo.""EFUser""");
            Assert.Equal("admin,compact-user", users);
            Assert.Equal("Z bazy kompaktowej", admin.GetWelcomeMessage(5).Title);
            admin.CreateWelcomeMessage("Po migracji", "", new List<DBImage>(), true);
            Assert.Equal(6, admin.GetWelcomeMessages(false).Single(m => m.Title == "Po migracji").MessageId);

            // A copy that left the keys' sequence behind them: the fix moves it past them.
            ServerFixture.Scalar(server.ServerPostgre, @"SELECT setval(pg_get_serial_sequence('dbo.""EFWelcomeMessage""', 'MessageId'), 5, false)");
            admin.MigrateDataFromSqlCeToPostgreSqlFix();
            admin.CreateWelcomeMessage("Po naprawie", "", new List<DBImage>(), true);
            Assert.Equal(7, admin.GetWelcomeMessages(false).Single(m => m.Title == "Po naprawie").MessageId);
        }
    }
}
