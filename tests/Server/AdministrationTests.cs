using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Xunit;
using static Bravinex.Tests.Server.SessionTests;

namespace Bravinex.Tests.Server
{
    /// <summary>
    /// What the management console does through the server: users, groups and units, settings and
    /// mail, data sources synchronized from the directory and ITManager stand-ins, the helpdesk.
    /// </summary>
    [Collection("Server")]
    public class AdministrationTests
    {
        private readonly ServerFixture server;

        public AdministrationTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void UsersAreAddedEditedDisabledDeletedAndRestored()
        {
            var admin = server.Admin();
            var id = AddUser(server, "admin-made");

            var duplicate = Assert.Throws<FaultException>(() => admin.AddUser(new LocalUser { Name = "ADMIN-MADE", Password = "x", IsActive = true }));
            Assert.Equal("Użytkownik o tej nazwie już istnieje.", duplicate.Message);

            var user = (LocalUser)admin.GetUser(id);
            user.DisplayName = "Zmieniony";
            admin.UpdateUser(user);
            admin.SetUsersEnabled(new List<string> { id }, false);
            Assert.Equal(("Zmieniony", false), (admin.GetUser(id).DisplayName, admin.GetUser(id).IsActive));
            Assert.Throws<System.ServiceModel.Security.MessageSecurityException>(() => server.Login("admin-made", "admin-made-pw"));

            admin.DeleteUser(id);
            Assert.DoesNotContain(admin.GetUsers(), u => u.UserId == id);
            admin.RestoreUser(id);
            Assert.Contains(admin.GetUsers(), u => u.UserId == id);
        }

        [Fact]
        public void GroupsAndUnitsAreAssigned()
        {
            var admin = server.Admin();
            var id = AddUser(server, "grouped-user");
            var group = new EFUserGroup(Guid.NewGuid(), "Księgowość") { IsEnabled = true };
            var unit = new EFOrganizationalUnit { Id = Guid.NewGuid(), Name = "Oddział", IsEnabled = true };

            admin.AddGroup(group);
            admin.AssignGroup(new List<string> { id }, group.Id);
            admin.AddOU(unit);
            admin.AssignOU(new List<string> { id }, unit.Id);

            Assert.Contains(admin.GetActiveGroups(), g => g.Id == group.Id);
            Assert.Contains(admin.GetActiveOUs(), o => o.Id == unit.Id);
            var user = admin.GetUser(id);
            Assert.Equal((group.Id, unit.Id), (Assert.Single(user.Groups).Id, user.OrganizationalUnitId.Value));

            admin.SetGroupsEnabled(new List<string> { group.Id.ToString() }, false);
            admin.RemoveOU(unit.Id);
            Assert.DoesNotContain(admin.GetActiveGroups(), g => g.Id == group.Id);
            Assert.Null(admin.GetUser(id).OrganizationalUnitId);
        }

        [Fact]
        public void SettingsAreSavedAndMailGoesThroughTheMailServer()
        {
            var admin = server.Admin();
            var mail = new EMailSettings { Host = "127.0.0.1", Port = server.SmtpPort, SenderAddress = "serwer@firma.local", SenderName = "Serwer" };
            admin.UpdateSettings(mail);
            admin.UpdateSettings(new GeneralSettings { NotifyUserCreate = true, InactivityTimeBeforeClosingConversation = 5, MaxFileInactiveTimeBeforeDeleteMinutes = 5 });

            Assert.True(admin.TestEmailSettings(null));
            AddUser(server, "mailed-user", email: "mailed@firma.local");

            var saved = new Bravinex.Communicator.Common.Tools.XMLSerializer<Settings>(System.IO.Path.Combine(server.Folder, "Data", "settings.xml")).Load();
            Assert.Equal(("127.0.0.1", true), (saved.EMailSettings.Host, saved.GeneralSettings.NotifyUserCreate));
            ServerFixture.WaitUntil(() => server.Mail.Received.Any(m => m.To.Contains("mailed@firma.local")), TimeSpan.FromSeconds(10));
            Assert.Contains(server.Mail.Received, m => m.To.Contains("serwer@firma.local"));
            var sent = server.Mail.Received.First(m => m.To.Contains("mailed@firma.local")).Data;
            var body = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(sent.Substring(sent.IndexOf("\r\n\r\n")).Trim()));
            Assert.Contains("Login: mailed-user", body);
        }

        [Fact]
        public void ADomainSourceSynchronizesTheDirectoryWhoseUsersThenSignIn()
        {
            var admin = server.Admin();
            admin.UpdateSettings(new SynchronizationSettings { AutoActivateNewUsers = true });
            var source = new DomainUserAcquirerParameters("LDAP://firma.local", null, null) { DomainName = "firma.local", InstanceName = "Domena", IsActive = true };

            Assert.Equal(ValidationResult.Success, admin.AddAcquirerParameters(source).Result);
            admin.SynchronizeUsers();

            var users = admin.GetUsers();
            Assert.Contains(users, u => u.Name == "jkowalski" && u.Groups.Any(g => g.Name == "Sales"));
            Assert.DoesNotContain(users, u => u.Name == "pwolny");
            Assert.Equal("jkowalski", server.Login("jkowalski", "Haslo1").GetMySelf().Name);
            Assert.Throws<System.ServiceModel.Security.MessageSecurityException>(() => server.Login("jkowalski", "zle"));
            var windows = server.Open(null, null, windowsLogin: true).Service;
            windows.Login("1.0");
            Assert.Equal(Environment.UserName, windows.GetMySelf().Name);

            var empty = new DomainUserAcquirerParameters("LDAP://firma.local/OU=Pusta,DC=firma,DC=local", null, null) { DomainName = "firma.local", InstanceName = "Pusta", IsActive = true };
            Assert.Equal(ValidationResult.Failed, admin.AddAcquirerParameters(empty).Result);
            Assert.Null(admin.GetAcquirerParameters(empty.Id));

            source.InstanceName = "Domena firmy";
            Assert.Equal(ValidationResult.Success, admin.EditAcquirerParameters(source).Result);
            Assert.Equal("Domena firmy", admin.GetAcquirerParameters(source.Id).InstanceName);
            admin.DeleteAcquirerParameters(source.Id);
            Assert.Null(admin.GetAcquirerParameters(source.Id));
        }

        [Fact]
        public void AnITManagerSourceBringsItsUsersAndTheHelpdeskTakesTheirProblems()
        {
            var admin = server.Admin();
            admin.UpdateSettings(new SynchronizationSettings { AutoActivateNewUsers = true });
            var itm = new NpgsqlConnectionStringBuilder(server.ITManager);
            var engineerGuid = Guid.NewGuid();
            ServerFixture.Execute(server.ITManager, @"INSERT INTO ast.""Resource"" (""Resource_id"", ""ResourceType_id"", ""OU_id"", ""Name"", ""UserLogin"", ""Guid"", ""UserPassword"")
                VALUES (902, 1, 0, 'Inżynier Pomocy', 'inzynier', @p0, 'tajne'), (903, 1, 0, 'Zgłaszający', 'zglaszajacy', NULL, 'haslo')", engineerGuid.ToString());
            ServerFixture.Execute(server.ITManager, @"INSERT INTO dbo.""HELPDESK_CATEGORY"" (""name"") VALUES ('Sprzęt')");
            var source = new ITMUserAcquirerParameters($"{itm.Host},{itm.Port}", itm.Database, itm.Username, "") { InstanceName = "ITManager", IsActive = true };

            Assert.Equal(ValidationResult.Success, admin.AddAcquirerParameters(source).Result);
            admin.SynchronizeUsers();
            Assert.Contains(admin.GetUsers(), u => u.UserId == engineerGuid.ToString() && u.Name == "inzynier");
            var engineer = server.Login("inzynier", "tajne");
            Assert.False(engineer.ChangeMyPassword(new ChangePassword("zle", "nowe")));
            Assert.True(engineer.ChangeMyPassword(new ChangePassword("tajne", "nowe")));
            Assert.Equal("nowe", ServerFixture.Scalar(server.ITManager, @"SELECT ""UserPassword"" FROM ast.""Resource"" WHERE ""UserLogin"" = 'inzynier'"));

            var problematic = Guid.Parse(admin.GetUsers().Single(u => u.Name == "zglaszajacy").UserId);
            var fault = Assert.Throws<FaultException>(() => admin.CreateHelpdeskProblem(engineerGuid, problematic, 1, "Drukarka", "Nie drukuje"));
            Assert.Equal("Brak uprawnień.", fault.Message);

            // ITManager makes the engineer a helpdesk operator; the next synchronization brings the rights.
            ServerFixture.Execute(server.ITManager, @"INSERT INTO dbo.""HELPDESK_OPERATOR"" (""user_id"") VALUES (902)");
            admin.SynchronizeUsers();
            engineer = server.Login("inzynier", "nowe");
            Assert.True(Assert.IsType<ITMUser>(engineer.GetMySelf()).HasHelpeskRights);
            var category = Assert.Single(admin.GetHelpdeskCategories());
            // Naming the engineer gives no one else the engineer's rights.
            Assert.Equal("Brak uprawnień.", Assert.Throws<FaultException>(() => admin.CreateHelpdeskProblem(engineerGuid, problematic, category.Id, "Drukarka", "Nie drukuje")).Message);
            engineer.CreateHelpdeskProblem(engineerGuid, problematic, category.Id, "Drukarka", "Nie drukuje");

            Assert.Equal("902 902 903", ServerFixture.Scalar(server.ITManager, @"SELECT concat_ws(' ', ""author_id"", ""it_id"", ""user_id"") FROM dbo.""HELPDESK_PROBLEM"" WHERE ""category_id"" = @p0", category.Id));
            Assert.Equal("Drukarka 902 T, Nie drukuje 902", ServerFixture.Scalar(server.ITManager, @"SELECT string_agg(concat_ws(' ', ""entry"", ""user_id"", ""first_entry""), ', ' ORDER BY ""HELPDESK_HISTORY_ID"") FROM dbo.""HELPDESK_HISTORY"""));
        }
    }
}
