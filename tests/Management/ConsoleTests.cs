using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xunit;
using static Bravinex.Tests.Server.SessionTests;

namespace Bravinex.Tests.Management
{
    /// <summary>
    /// The management console's pages, used as an administrator's browser uses them, against a
    /// messenger server; what they change is checked at the server.
    /// </summary>
    [Collection("Console")]
    public class ConsoleTests
    {
        /// <summary>A 1x1 PNG picture.</summary>
        private static readonly byte[] Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");
        private readonly ConsoleFixture console;

        public ConsoleTests(ConsoleFixture console)
        {
            this.console = console;
        }

        private ConsoleSession SignedIn(string userName = "admin", string password = "admin")
        {
            var session = new ConsoleSession(console);
            session.Login(userName, password);
            return session;
        }

        /// <summary>A console session of a user of the Administrators group (the security administrator may not write).</summary>
        private ConsoleSession Administrator()
        {
            var admin = console.Admin();
            if (!admin.GetUsers().Any(u => u.Name == "console-admin"))
                admin.AddUser(new LocalUser { Name = "console-admin", DisplayName = "Administrator", Password = "console-admin-pw", IsActive = true, Group = CommunicatorGroup.Admin });
            return SignedIn("console-admin", "console-admin-pw");
        }

        private static string Text(HttpResponseMessage response) => System.Net.WebUtility.HtmlDecode(response.Content.ReadAsStringAsync().Result);

        [Fact]
        public void AdministratorsSignInAndOthersAreRefused()
        {
            AddUser(console, "console-plain");

            Assert.Contains("Nieprawidłowy login", new ConsoleSession(console).Login("console-plain", "console-plain-pw"));
            Assert.Contains("Nieprawidłowy login", new ConsoleSession(console).Login("admin", "wrong"));
            Assert.Contains("Administrator bezpieczeństwa", SignedIn().Login("admin", "admin"));
            Assert.Contains("Logowanie", new ConsoleSession(console).Get("/User"));
        }

        [Fact]
        public void UsersAreCreatedEditedDisabledDeletedRestoredAndGetAnAvatar()
        {
            var session = SignedIn();
            var server = console.Admin();
            session.Submit("/User/Create", ("UserVM.Name", "console-made"), ("UserVM.DisplayName", "Z konsoli"), ("UserVM.Password", "haslo"));
            var id = server.GetUsers().Single(u => u.Name == "console-made").UserId;

            var list = session.Get("/User?Name=console-made");
            Assert.Contains("Z konsoli", list);
            Assert.DoesNotContain("domyślny administrator", list);
            Assert.Contains("Z konsoli", session.Get("/User/Details/" + id));
            session.Submit("/User/Edit/" + id, ("UserVM.DisplayName", "Zmieniony"));
            Assert.Equal("Zmieniony", server.GetUser(id).DisplayName);
            session.Get("/User/DisableUser/" + id);
            Assert.False(server.GetUser(id).IsActive);
            session.Get("/User/EnableUser/" + id);
            Assert.True(server.GetUser(id).IsActive);
            session.Submit("/User/EditAvatar/" + id, "EditAvatar", new[] { ("AvatarImage", Picture) });
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, server.GetUser(id, true).AccountImage.Take(2));
            // A file that is no picture is refused and the avatar stays.
            Assert.Contains("Plik nie jest obrazem.", session.Submit("/User/EditAvatar/" + id, "EditAvatar", new[] { ("AvatarImage", new byte[] { 1, 2, 3 }) }).Content.ReadAsStringAsync().Result);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, server.GetUser(id, true).AccountImage.Take(2));
            session.Submit("/User/Delete/" + id);
            Assert.DoesNotContain(server.GetUsers(), u => u.UserId == id);
            session.Get("/User/Restore/" + id);
            Assert.Contains(server.GetUsers(), u => u.UserId == id);
        }

        [Fact]
        public void TheUsersListKeepsTheUsersOfTheChosenSource()
        {
            var session = SignedIn();
            var server = console.Admin();
            AddUser(console, "source-local");
            var source = new DomainUserAcquirerParameters("LDAP://firma.local", null, null) { DomainName = "firma.local", InstanceName = "Domena listy", IsActive = true };
            server.AddAcquirerParameters(source);
            server.SynchronizeUsers();
            server.DeleteAcquirerParameters(source.Id);

            var domain = session.Get("/User?SelectedSourceType=Domain");
            var local = session.Get("/User?SelectedSourceType=Local");
            Assert.Contains("Jan Kowalski", domain);
            Assert.DoesNotContain("SOURCE-LOCAL", domain);
            Assert.Contains("SOURCE-LOCAL", local);
            Assert.DoesNotContain("Jan Kowalski", local);
        }

        [Fact]
        public void GroupsAndUnitsAreMadeFilledAndRemoved()
        {
            var session = SignedIn();
            var server = console.Admin();
            var id = AddUser(console, "console-member");

            session.Submit("/User/CreateGroup", ("Name", "Zespół konsoli"), ("IsEnabled", "true"));
            var group = server.GetActiveGroups().Single(g => g.Name == "Zespół konsoli");
            session.Submit("/User/EditGroup/" + group.Id, ("SelectedUsers", id));
            session.Submit("/User/CreateOU", ("OU.Name", "Dział konsoli"), ("OU.IsEnabled", "true"));
            var unit = server.GetActiveOUs().Single(o => o.Name == "Dział konsoli");
            session.Submit("/User/EditOU/" + unit.Id, ("SelectedUsers", id));

            var user = server.GetUser(id);
            Assert.Equal((group.Id, unit.Id), (Assert.Single(user.Groups).Id, user.OrganizationalUnitId.Value));
            Assert.Contains("Dział konsoli", session.Get("/User/OUs"));
            session.Submit("/User/DeleteOU/" + unit.Id);
            session.Submit("/User/DeleteGroup/" + group.Id);
            Assert.DoesNotContain(server.GetActiveOUs(), o => o.Id == unit.Id);
            Assert.DoesNotContain(server.GetActiveGroups(), g => g.Id == group.Id);
        }

        [Fact]
        public void GroupAndUnitFormsWithoutANameComeBackWithTheirMessage()
        {
            var session = SignedIn();
            var server = console.Admin();
            session.Submit("/User/CreateGroup", ("Name", "Grupa formularza"), ("IsEnabled", "true"));
            var group = server.GetActiveGroups().Single(g => g.Name == "Grupa formularza");
            session.Submit("/User/CreateOU", ("OU.Name", "Jednostka formularza"), ("OU.IsEnabled", "true"));
            var unit = server.GetActiveOUs().Single(o => o.Name == "Jednostka formularza");

            foreach (var (page, field) in new[] { ("/User/EditGroup/" + group.Id, "Group.Name"), ("/User/CreateOU", "OU.Name"), ("/User/EditOU/" + unit.Id, "OU.Name") })
            {
                var response = session.Submit(page, (field, ""));
                Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("The Nazwa field is required.", Text(response));
            }
            Assert.Equal(("Grupa formularza", "Jednostka formularza"), (server.GetActiveGroups().Single(g => g.Id == group.Id).Name, server.GetActiveOUs().Single(o => o.Id == unit.Id).Name));
        }

        [Fact]
        public void StatementsAreListedCreatedWithAPictureAndDeleted()
        {
            var session = Administrator();
            var id = AddUser(console, "console-reader");
            var reader = console.Login("console-reader", "console-reader-pw");

            // A form sent back for a missing title keeps the chosen recipients.
            var returned = Text(session.Submit("/Statement/Create", "Create", null, ("Title", ""), ("Content", "Treść"), ("SelectedGroups", id)));
            Assert.Equal(new[] { id }, System.Text.RegularExpressions.Regex.Matches(returned, "value=\"([^\"]*)\" checked").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value));
            session.Submit("/Statement/Create", "Create", new[] { ("FileImages", Picture) }, ("Title", "Z konsoli"), ("Content", "Treść"), ("SelectedGroups", id));
            var statement = reader.GetStatements().Single(s => s.Title == "Z konsoli");
            Assert.Contains("Z konsoli", session.Get("/Statement"));
            session.Submit("/Statement/Delete/" + statement.StatementId);
            Assert.DoesNotContain(reader.GetStatements(), s => s.StatementId == statement.StatementId);
        }

        [Fact]
        public void WelcomeMessagesAreCreatedEditedAndDeleted()
        {
            var session = Administrator();
            var server = console.Admin();

            session.Submit("/WelcomeMessage/Create", "Create", new[] { ("FileImages", Picture) }, ("Title", "Powitanie z konsoli"), ("Text", "Witaj"), ("IsActive", "true"));
            var message = server.GetWelcomeMessages(false).Single(m => m.Title == "Powitanie z konsoli");
            Assert.Single(server.GetWelcomeMessage(message.MessageId).Images);
            session.Submit("/WelcomeMessage/Edit/" + message.MessageId, ("Title", "Powitanie zmienione"));
            Assert.Equal("Powitanie zmienione", server.GetWelcomeMessage(message.MessageId).Title);
            session.Submit("/WelcomeMessage/Delete/" + message.MessageId);
            Assert.DoesNotContain(server.GetWelcomeMessages(false), m => m.MessageId == message.MessageId);
        }

        [Fact]
        public void EachSettingsPageIsReadAndSaved()
        {
            var session = SignedIn();
            var pages = new Dictionary<string, (string, string)[]>
            {
                ["General"] = new[] { ("MaxUploadSizeMegabytes", "9") },
                ["Client"] = new[] { ("IconName", "Komunikator") },
                ["Mailing"] = new[] { ("Host", "127.0.0.1"), ("Port", console.SmtpPort.ToString()), ("SenderAddress", "konsola@firma.local"), ("EnableSSL", "false") },
                ["Synchronization"] = new[] { ("SynchronizationIntervalDays", "1") },
                ["EditLicense"] = new[] { ("cd", "KLUCZ-Z-KONSOLI") },
            };
            foreach (var page in new[] { "Database", "Server", "Video", "Calendar", "Archivization", "Updater", "ConsoleGeneral" })
                pages[page] = new (string, string)[0];

            foreach (var page in pages)
                Assert.Contains("Zmiany zostały zapisane", Text(session.Submit("/Settings/" + page.Key, page.Value)));

            var settings = console.Admin().GetSettings();
            Assert.Equal((9, "Komunikator", "PostgreSQL", 1), (settings.GeneralSettings.MaxUploadSizeMegabytes, settings.ClientSettings.IconName, settings.DatabaseSettings.DbProvider, settings.SynchronizationSettings.SynchronizationIntervalDays));
            var saved = new Bravinex.Communicator.Common.Tools.XMLSerializer<Settings>(System.IO.Path.Combine(console.Folder, "Data", "settings.xml")).Load();
            Assert.Equal(("127.0.0.1", "KLUCZ-Z-KONSOLI"), (settings.EMailSettings.Host, saved.LicenseSettings.CDParam));
            Assert.Contains("AddUserSource", session.Get("/Settings/UserSources"));
        }

        [Fact]
        public void AUserSourceIsAddedSynchronizedAndRemoved()
        {
            var session = SignedIn();
            var server = console.Admin();
            server.UpdateSettings(new SynchronizationSettings { AutoActivateNewUsers = true });

            session.Submit("/Settings/AddUserSource", ("InstanceName", "Domena z konsoli"), ("UserCountainerPath", "LDAP://firma.local"), ("DomainName", "firma.local"), ("IsActive", "true"));
            var source = server.GetSettings().DataSourcesSettings.AcquirersParameters.Single(p => p.InstanceName == "Domena z konsoli");
            session.Get("/Settings/SynchronizeUsers");
            Assert.Contains(server.GetUsers(), u => u.Name == "anowak");
            session.Submit("/Settings/DeleteUserSource/" + source.Id);
            Assert.Null(server.GetAcquirerParameters(source.Id));
        }

        [Fact]
        public void TestMailingSendsThroughTheSavedMailServer()
        {
            var session = SignedIn();
            console.Admin().UpdateSettings(new EMailSettings { Host = "127.0.0.1", Port = console.SmtpPort, SenderAddress = "test@firma.local" });

            session.Get("/Settings/TestMailing");

            Assert.Contains(console.Mail.Received, m => m.To.Contains("test@firma.local"));
        }

        [Fact]
        public void OnlyTheSecurityAdministratorMigratesTheDatabase()
        {
            Assert.Contains("Tylko administrator bezpieczeństwa", Administrator().Get("/Settings/MigrateDatabase"));
            Assert.Contains("\"success\":true", SignedIn().Get("/Settings/MigrateDatabaseFix"));
        }

        [Fact]
        public void ConversationHistoryShowsConversationsAndTheirMessages()
        {
            AddUser(console, "history-anna");
            var piotr = AddUser(console, "history-piotr");
            var anna = console.Login("history-anna", "history-anna-pw");
            var conversation = anna.StartConversation(new List<string> { piotr });
            anna.SendMessage(conversation.ConversationId, "Wiadomość do archiwum");
            var session = SignedIn();

            Assert.Contains("HISTORY-ANNA", session.Get("/Conversation?AuthorDisplayName=HISTORY"));
            Assert.Contains("Wiadomość do archiwum", session.Get("/Conversation/MessagesList/" + conversation.ConversationId));
        }
    }
}
