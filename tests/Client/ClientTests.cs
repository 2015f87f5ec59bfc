using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Tests.Server;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Xunit;
using static Bravinex.Tests.Server.SessionTests;

namespace Bravinex.Tests.Client
{
    /// <summary>
    /// The client's services (006) against the server started as the README starts it: what runs
    /// without WPF.
    /// </summary>
    [Collection("Client server")]
    public class ClientTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly ServerFixture server;
        private readonly List<ClientSession> sessions = new List<ClientSession>();

        public ClientTests(ClientServerFixture server)
        {
            this.server = server;
        }

        private ClientSession Session(string name)
        {
            AddUser(server, name);
            return LoggedIn(name);
        }

        private ClientSession LoggedIn(string name)
        {
            var session = ClientSession.LoggedIn(server, name, name + "-pw");
            sessions.Add(session);
            return session;
        }

        /// <summary>
        /// Each session logs out, which closes its file transfer client: Mono's streamed net.tcp
        /// service takes the next client only when the last one is closed.
        /// </summary>
        public void Dispose()
        {
            sessions.ForEach(s => s.Client.Logout());
        }

        [Fact]
        public void ConnectingLogsInWithTheConnectionSettingsAndLoadsTheServices()
        {
            var session = Session("client-login");

            Assert.True(session.Client.IsConnected);
            Assert.Equal("client-login", session.Users.GetMyself().Name);
            Assert.Contains(session.Users.GetUsers(), u => u.Name == "admin");
            // The server's ports and client settings are taken over at login.
            Assert.Equal(server.ServerSettings.DownloadPort, session.Settings.Connection.DownloadPort);
            Assert.NotNull(session.Settings.Client);
            Assert.NotNull(session.Files.GetClient());
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheValidatorsFault()
        {
            AddUser(server, "client-refused");
            var session = new ClientSession(server, "client-refused", "wrong");

            var error = Assert.ThrowsAny<Exception>(() => session.Client.ConnectAsync().GetAwaiter().GetResult());

            // The login view model reads the fault's code from the inner exception.
            Assert.IsType<FaultException>(error.InnerException);
            Assert.False(session.Client.IsConnected);
        }

        [Fact]
        public void LoggingOutEndsTheSession()
        {
            var session = Session("client-logout");
            var loggedOut = false;
            session.Client.OnLogedOut += () => loggedOut = true;

            Assert.True(session.Client.Logout());

            Assert.True(loggedOut);
            Assert.False(session.Client.IsConnected);
        }

        [Fact]
        public void AServerRestartEndsTheRestoreWithTheChangedSession()
        {
            var session = Session("client-restart");
            var results = new List<ServiceClient.ConnectionRestoreResult>();
            session.Client.OnConnectionRestoreEnded += r => { lock (results) results.Add(r); };

            server.Restart();
            // The call finds the connection gone; it goes on retrying until the client logs out.
            _ = session.Client.CallAsync(c => c.IsAlive());

            ServerFixture.WaitUntil(() => results.Count > 0 && !session.Client.IsReconnecting, Wait);
            Assert.Equal(ServiceClient.ConnectionRestoreResult.FailedSessionChanged, Assert.Single(results));
        }

        [Fact]
        public void AMessageSentInAStartedConversationReachesTheOtherParticipant()
        {
            var anna = Session("client-talk-anna");
            var piotr = Session("client-talk-piotr");
            var piotrId = piotr.Users.MyId;

            var conversation = anna.ConversationService.AddOrGetConversation(new List<string> { piotrId }, true);
            Assert.True(anna.ConversationService.Send(conversation.ConversationId, "Cześć").Result);

            ServerFixture.WaitUntil(() => piotr.Conversations.GetConversation(conversation.ConversationId)?.Messages.Any(m => m.Text == "Cześć") == true, Wait);
            var received = piotr.Conversations.GetConversation(conversation.ConversationId);
            Assert.Equal(anna.Users.MyId, received.Messages.Single(m => m.Text == "Cześć").AuthorId);
            Assert.Equal(1, received.UnreadedMessages);
            Assert.Same(conversation, anna.ConversationService.AddOrGetConversation(new List<string> { piotrId }));
            Assert.Contains(anna.Conversations.GetConversation(conversation.ConversationId).Messages, m => m.Text == "Cześć" && m.IsMine);
        }

        [Fact]
        public void AStatusChangeOfAnotherUserArrivesAsAnEventAndInTheUserList()
        {
            var anna = Session("client-status-anna");
            var piotr = Session("client-status-piotr");
            var pushed = new List<UserStatus>();
            Action<UserStatus> keep = s => { lock (pushed) pushed.Add(s); };
            piotr.Events.GetEvent<StatusChangedEvent>().Subscribe(keep, ThreadOption.PublisherThread, true, null);

            anna.Account.SetMyStatus(Status.Busy);

            ServerFixture.WaitUntil(() => { lock (pushed) return pushed.Any(s => s.UserId == anna.Users.MyId && s.Status == Status.Busy); }, Wait);
            ServerFixture.WaitUntil(() => piotr.Users.GetUser(anna.Users.MyId).Status == Status.Busy, Wait);
            Assert.Contains(piotr.Users.GetUsersWithStatus(Status.Busy), u => u.UserId == anna.Users.MyId);
        }

        [Fact]
        public void TheConversationHistoryIsQueriedThroughTheRemoteRepositoryWithAFilter()
        {
            var anna = Session("client-history-anna");
            var piotr = Session("client-history-piotr");
            var ewa = Session("client-history-ewa");
            var withPiotr = anna.ConversationService.AddOrGetConversation(new List<string> { piotr.Users.MyId });
            var withEwa = anna.ConversationService.AddOrGetConversation(new List<string> { ewa.Users.MyId });
            Assert.True(anna.ConversationService.Send(withPiotr.ConversationId, "raport kwartalny").Result);
            Assert.True(anna.ConversationService.Send(withEwa.ConversationId, "obiad?").Result);

            var filter = anna.ConversationService.GetDefaultFilter();
            filter.Text = "kwartalny";
            var found = anna.Client.RemoteRepository.GetConversations(filter).ToList();

            Assert.Equal(withPiotr.ConversationId, Assert.Single(found).ConversationId);
            var byParticipant = anna.ConversationService.GetFilterForUser(ewa.Users.MyId);
            Assert.Equal(withEwa.ConversationId, Assert.Single(anna.Client.RemoteRepository.GetConversations(byParticipant).ToList()).ConversationId);
            // Another user's filter does not see Anna's conversation with Piotr.
            Assert.Empty(ewa.Client.RemoteRepository.GetConversations(new Communicator.Infrastructure.Model.Conversations.ConversationFilter(ewa.Users.MyId) { Text = "kwartalny" }).ToList());
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            var session = Session("client-settings");
            session.Settings.Connection.UserName = "client-settings";
            session.Settings.Others.IdleTimeStatusChanging = 17;
            session.Settings.Save();

            var read = new SettingsService(new ServiceClient());

            Assert.Equal(17, read.Others.IdleTimeStatusChanging);
            Assert.Equal(session.Settings.Connection.ServiceAddress, read.Connection.ServiceAddress);
            Assert.Equal(server.ServerSettings.DownloadPort, read.Connection.DownloadPort);
        }

        [Fact]
        public void FilesSentToAConversationAreDownloadedByTheOtherParticipantBothWays()
        {
            var anna = Session("client-file-anna");
            var piotr = Session("client-file-piotr");
            var conversation = anna.ConversationService.AddOrGetConversation(new List<string> { piotr.Users.MyId });

            // Two files each way in one session: each upload and download has a channel of its own.
            void Send(ClientSession from, ClientSession to, int seed)
            {
                to.Settings.Others.DownloadPath = Path.Combine(Path.GetTempPath(), "bravinex-downloads-" + Guid.NewGuid().ToString("N"));
                var path = Path.Combine(Path.GetTempPath(), "raport-" + Guid.NewGuid().ToString("N") + ".bin");
                var content = new byte[200000];
                new Random(seed).NextBytes(content);
                File.WriteAllBytes(path, content);

                var sent = from.ConversationService.UploadFile(conversation.ConversationId, path);

                ServerFixture.WaitUntil(() => sent.IsFileSended, Wait);
                DownloadFileMessage ticket = null;
                ServerFixture.WaitUntil(() => (ticket = to.Conversations.GetConversation(conversation.ConversationId)?.Messages.OfType<DownloadFileMessage>().FirstOrDefault(m => m.FileName == Path.GetFileName(path))) != null, Wait);
                ticket.DownloadFileDialog().Wait();
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(ticket.FilePath, ticket.FileName)));
            }

            Send(anna, piotr, 1);
            Send(anna, piotr, 2);
            Send(piotr, anna, 3);
            Send(piotr, anna, 4);
        }

        [Fact]
        public void AStatementIsListedAtLoginAndSigned()
        {
            var piotrId = AddUser(server, "client-statement-piotr");
            var admin = server.Admin();
            admin.CreateStatement("Treść", true, new List<string> { piotrId }, "Komunikat", DateTime.UtcNow.AddDays(7), null, new List<DBImage>());
            admin.CreateStatement("Treść", false, new List<string> { piotrId }, "Opublikowany przed chwilą", null, DateTime.Now.AddSeconds(-30), new List<DBImage>());
            var piotr = LoggedIn("client-statement-piotr");
            var statement = Assert.Single(piotr.Statements.NewStatements, s => s.Title == "Komunikat");
            Assert.Single(piotr.Statements.NewStatements, s => s.Title == "Opublikowany przed chwilą");

            piotr.Statements.MarkAsReaded(statement.StatementId);

            Assert.DoesNotContain(piotr.Statements.NewStatements, s => s.StatementId == statement.StatementId);
            ServerFixture.WaitUntil(() => admin.GetStatementSignatures(statement.StatementId).Any(s => s.Status == SignatureStatus.Signed), Wait);
        }
    }
}
