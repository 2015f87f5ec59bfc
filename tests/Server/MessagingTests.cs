using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Conferencing.Client;
using Bravinex.Conferencing.Client.Tools.Audio;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Bravinex.Tests.Server.SessionTests;

namespace Bravinex.Tests.Server
{
    /// <summary>
    /// What users do with each other through the server: statuses, favourites, conversations,
    /// statements, welcome messages and conferences, with the pushes the other side receives.
    /// </summary>
    [Collection("Server")]
    public class MessagingTests
    {
        private readonly ServerFixture server;

        public MessagingTests(ServerFixture server)
        {
            this.server = server;
        }

        private (string Id, IServiceMessenger Service, CallbackRecorder Pushes) Session(string name)
        {
            var id = AddUser(server, name);
            var pushes = new CallbackRecorder();
            return (id, server.Login(name, name + "-pw", pushes), pushes);
        }

        [Fact]
        public void AStatusChangeIsPushedToTheOtherClients()
        {
            var anna = Session("status-anna");
            var piotr = Session("status-piotr");

            anna.Service.SetStatus(Status.Busy);
            anna.Service.SetStatusText("w podróży");

            piotr.Pushes.WaitFor(nameof(IUserCallback.OnStatusChanged), a => (string)a[0] == anna.Id && (Status)a[1] == Status.Busy);
            piotr.Pushes.WaitFor(nameof(IUserCallback.OnStatusTextChanged), a => (string)a[0] == anna.Id && (string)a[1] == "w podróży");
            Assert.Equal(Status.Busy, piotr.Service.GetUserStatuses()[anna.Id]);
        }

        [Fact]
        public void FavouritesAreKeptPerUser()
        {
            var anna = Session("favourite-anna");
            var piotr = Session("favourite-piotr");

            anna.Service.UpdateFavoriteContacts(new Dictionary<string, string> { [piotr.Id] = "Zespół" });

            var contact = Assert.Single(anna.Service.GetFavoriteContacts());
            Assert.Equal((piotr.Id, "Zespół"), (contact.MyContactId, contact.CustomGroup));
            Assert.Empty(piotr.Service.GetFavoriteContacts());
            // The built-in administrator has no favourites row of its own.
            Assert.Empty(server.Admin().GetFavoriteContacts());
        }

        [Fact]
        public void AConversationCarriesMessagesToItsParticipants()
        {
            var anna = Session("talk-anna");
            var piotr = Session("talk-piotr");

            var conversation = anna.Service.StartConversation(new List<string> { piotr.Id });
            piotr.Pushes.WaitFor(nameof(IUserCallback.OnConversationStarted), a => ((Conversation)a[0]).ConversationId == conversation.ConversationId);
            var result = anna.Service.SendMessage(conversation.ConversationId, "Dzień dobry");

            Assert.Empty(result.FailedRecipientIds ?? new List<string>());
            var pushed = piotr.Pushes.WaitFor(nameof(IUserCallback.OnMsgRecieved), a => (int)a[0] == conversation.ConversationId);
            Assert.Equal(("Dzień dobry", anna.Id), (((Message)pushed[1]).Text, ((Message)pushed[1]).AuthorId));
            piotr.Service.ReadConversation(conversation.ConversationId);
            Assert.Equal("Dzień dobry", Assert.Single(piotr.Service.GetMessagesForConversation(conversation.ConversationId)).Text);
            // Someone outside the conversation reads none of it.
            Assert.Null(Session("talk-outsider").Service.GetMessagesForConversation(conversation.ConversationId));
            Assert.Contains(piotr.Service.GetLastConversations(), c => c.ConversationId == conversation.ConversationId);

            // An ended conversation takes no more messages.
            ServerFixture.Execute(server.ServerPostgre, @"UPDATE dbo.""EFConversation"" SET ""Status"" = @p0 WHERE ""ConversationId"" = @p1", (int)ConversationStatus.Ended, conversation.ConversationId);
            Assert.Equal(0, anna.Service.SendMessage(conversation.ConversationId, "Po czasie").Id);
            Assert.Single(piotr.Service.GetMessagesForConversation(conversation.ConversationId));
        }

        [Fact]
        public void AStatementReachesItsRecipientsWhoSignIt()
        {
            var admin = server.Admin();
            var piotr = Session("statement-piotr");

            admin.CreateStatement("Treść", true, new List<string> { piotr.Id }, "Ogłoszenie", DateTime.UtcNow.AddDays(7), null, new List<DBImage>());

            var statement = (Statement)piotr.Pushes.WaitFor(nameof(IUserCallback.OnStatementRecieved), a => ((Statement)a[0]).Title == "Ogłoszenie")[0];
            piotr.Service.SignStatement(statement.StatementId);
            var signature = Assert.Single(admin.GetStatementSignatures(statement.StatementId));
            Assert.Equal((piotr.Id, SignatureStatus.Signed), (signature.Signer.UserId, signature.Status));
            Assert.Contains(piotr.Service.GetStatements(), s => s.StatementId == statement.StatementId);
        }

        [Fact]
        public void WelcomeMessagesAreCreatedEditedAndRemoved()
        {
            var admin = server.Admin();
            admin.CreateWelcomeMessage("Witamy", "Pierwszy dzień", new List<DBImage>(), true);
            var message = admin.GetWelcomeMessages(true).Single(m => m.Title == "Witamy");

            message.IsActive = false;
            admin.UpdateWelcomeMessage(message);
            Assert.DoesNotContain(admin.GetWelcomeMessages(true), m => m.MessageId == message.MessageId);
            Assert.Equal("Pierwszy dzień", admin.GetWelcomeMessage(message.MessageId).Text);

            admin.RemoveWelcomeMessage(message.MessageId);
            Assert.DoesNotContain(admin.GetWelcomeMessages(false), m => m.MessageId == message.MessageId);
        }

        [Fact]
        public void AConferenceStartIsPushedToTheOtherMembers()
        {
            var anna = Session("conference-anna");
            var piotr = Session("conference-piotr");
            var conversation = anna.Service.StartConversation(new List<string> { piotr.Id });

            var tcp = new System.Net.Sockets.TcpClient("127.0.0.1", server.ServerSettings.ConferencingPort);
            using (var client = new ConferenceClient(new MyselfParticipant(new ProtoClient<DataPacket>(tcp), anna.Id), null, new AudioDevice(0)))
            {
                Assert.True(client.JoinRoom(conversation.ConversationId.ToString()).Result);

                var pushed = piotr.Pushes.WaitFor(nameof(IUserCallback.OnMediaConferenceStarted));
                Assert.Equal((anna.Id, conversation.ConversationId), ((string)pushed[0], (int)pushed[1]));
            }
        }
    }
}
