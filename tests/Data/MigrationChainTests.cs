using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.DAL;
using Bravinex.Communicator.DAL.Concrete;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Xunit;

namespace Bravinex.Tests.Data
{
    [Collection("Database")]
    public class MigrationChainTests
    {
        /// <summary>
        /// Each column as "table.column type null", and each key as the columns it ties; the string
        /// lengths are left out where the chain is the SQL Server Compact one, whose migrations
        /// give every text column a length.
        /// </summary>
        static List<string> Schema(string connectionName, bool withTypes)
        {
            var rows = new List<string>();
            using (var connection = new NpgsqlConnection(Server.ServerFixture.ConnectionString(connectionName)))
            {
                connection.Open();
                var columns = new NpgsqlCommand(@"select table_name, column_name, data_type, is_nullable, character_maximum_length
                    from information_schema.columns where table_schema = 'dbo' and table_name <> '__MigrationHistory'", connection);
                using (var reader = columns.ExecuteReader())
                    while (reader.Read())
                        rows.Add($"{reader[0]}.{reader[1]} {(withTypes ? reader[2] + " " + reader[4] : "")} {reader[3]}");
                var keys = new NpgsqlCommand(@"select c.conrelid::regclass::text, a.attname, c.contype, coalesce(c.confrelid::regclass::text, ''), c.confdeltype
                    from pg_constraint c join pg_attribute a on a.attrelid = c.conrelid and a.attnum = any(c.conkey)
                    where c.connamespace = 'dbo'::regnamespace and c.contype in ('p', 'f') and c.conrelid::regclass::text not like '%MigrationHistory%'", connection);
                using (var reader = keys.ExecuteReader())
                    while (reader.Read())
                        rows.Add($"{reader[0]}.{reader[1]} {reader[2]} {reader[3]} {reader[4]}");
            }
            rows.Sort(StringComparer.Ordinal);
            return rows;
        }

        [Fact]
        public void EachChainTakesAnEmptyDatabaseToTheSchemaTheModelMaps()
        {
            Database.SetInitializer<MessengerContext>(null);
            using (var model = new MessengerContext("DataContextModel"))
            {
                if (model.Database.Exists())
                    model.Database.Delete();
                model.Database.Create();
            }
            using (var context = MessengerContextFactory.CreatePostgreSql())
                context.Database.Initialize(force: true);
            using (var context = MessengerContextFactory.CreateSqlCe())
                context.Database.Initialize(force: true);

            Assert.Equal(Schema("DataContextModel", true), Schema("DataContextPostgre", true));
            Assert.Equal(Schema("DataContextModel", false), Schema("DataContext", false));
        }

        [Theory]
        [InlineData(Provider.PostgreSql)]
        [InlineData(Provider.SqlCompact)]
        public void TheMigratedContextWritesAndReadsEverySet(Provider provider)
        {
            Func<MessengerContext> create = () => provider == Provider.PostgreSql ? (MessengerContext)MessengerContextFactory.CreatePostgreSql() : MessengerContextFactory.CreateSqlCe();
            using (var context = create())
            {
                var user = new EFLocalUser { Name = "every-" + provider, Password = "p", AccountImage = new EFImage(new byte[] { 1 }), OrganizationalUnit = new EFOrganizationalUnit(Guid.NewGuid(), "OU") };
                user.UserGroups.Add(new EFUserGroup(Guid.NewGuid(), "Group"));
                var conversation = new EFConversation(user, new List<EFUserConversation>());
                conversation.Messages.Add(new EFDownloadTicket("f.txt", Guid.NewGuid()) { Author = user });
                var statement = new EFStatement { Content = "c", Author = user };
                statement.Images.Add(new EFImage(new byte[] { 2 }));
                statement.Signatures.Add(new EFStatementSignature { Signer = user });
                var welcome = new EFWelcomeMessage { Title = "w", Author = user };
                welcome.Images.Add(new EFImage(new byte[] { 3 }));
                var calendar = new EFCalendar(user.UserId, "cal") { Owner = user, Permissions = new List<EFCalendarPermission> { new EFCalendarPermission(user.UserId, CalendarPermissionType.Read) } };
                var cycle = new EFAppointmentCycle { Calendar = calendar, Author = user, Cycle = "0|1|0|0|1|0" };
                var appointment = new EFAppointment { Calendar = calendar, Author = user, Cycle = cycle, Subject = "s", StartDate = DateTime.Today, EndDate = DateTime.Today };
                appointment.Participants.Add(new EFAppointmentParticipant(user.UserId, Bravinex.Communicator.Common.SharedModel.InvitationStatus.Accepted) { InvitedUser = user });
                var favorites = new EFFavoriteContacts { Owner = user };
                favorites.ContactList.Add(new EFContact { MyContact = user, CustomGroup = "g" });

                context.Users.Add(user);
                context.Conversations.Add(conversation);
                context.Statements.Add(statement);
                context.WelcomeMessages.Add(welcome);
                context.Appointments.Add(appointment);
                context.UsersContacts.Add(favorites);
                context.Config.Add(new EFConfig("key-" + provider, "value"));
                context.SaveChanges();
            }

            using (var context = create())
            {
                var sets = typeof(MessengerContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>));
                foreach (var set in sets)
                    Assert.True(context.Set(set.PropertyType.GetGenericArguments()[0]).ToListAsync().Result.Count > 0, set.Name);
                var user = context.Users.Include(u => u.UserGroups).Include(u => u.AccountImage).Single(u => u.Name == "every-" + provider);
                Assert.IsAssignableFrom<EFLocalUser>(user);
                Assert.Equal(new byte[] { 1 }, user.AccountImage.Data);
                Assert.Equal("Group", user.UserGroups.Single().Name);
                Assert.IsAssignableFrom<EFDownloadTicket>(context.Messages.Single(m => m.Author_UserId == user.UserId));
                var appointment = context.Appointments.Include(a => a.Participants).Single(a => a.AuthorId == user.UserId);
                Assert.NotEqual(default(DateTime), appointment.CreatedOnDate);
                Assert.Equal(user.UserId, appointment.Participants.Single().InvitedUserId);
            }
        }
    }
}
