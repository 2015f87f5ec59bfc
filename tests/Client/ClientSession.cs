using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.SharedModel.Security.Credentials;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Tests.Server;
using Prism.Events;
using Xunit;

namespace Bravinex.Tests.Client
{
    /// <summary>
    /// The client's services (006) made and handed to ServiceClient as the client's bootstrapper
    /// does, with the connection settings pointed at the server under test, logged in as the login
    /// view model logs in with a user name and password.
    /// </summary>
    public class ClientSession
    {
        public ClientSession(ServerFixture server, string userName, string password)
        {
            Client = new ServiceClient("1.0");
            Settings = new SettingsService(Client);
            Settings.Connection.ServiceAddress = "127.0.0.1:" + server.ServerSettings.MainPort;
            Users = new UserService(Client, Events);
            Files = new FileTransferService(Settings);
            Conversations = new ConversationRepository(Client, Users, Events, Files, Settings);
            ConversationService = new ConversationService(Client, Users, Events, Conversations, Files, Settings);
            Statements = new StatementService(Client, Events);
            Account = new AccountService(Client, Events, Users, Settings);
            foreach (IService service in new IService[] { Settings, Users, Conversations, ConversationService, Statements, Account, Files })
            {
                Client.AddManagableService(service);
            }

            var connection = new ConnectionParameters(Settings.Connection.FullServiceAddress, new RoutedUserCallback(Events), Settings.Connection.ClientCertificate);
            Client.SetConnectionParameters(connection, new UserNamePasswdCredentials(userName, password), true);
        }

        public EventAggregator Events { get; } = new EventAggregator();
        public ServiceClient Client { get; }
        public SettingsService Settings { get; }
        public UserService Users { get; }
        public FileTransferService Files { get; }
        public ConversationRepository Conversations { get; }
        public ConversationService ConversationService { get; }
        public StatementService Statements { get; }
        public AccountService Account { get; }

        public static ClientSession LoggedIn(ServerFixture server, string userName, string password)
        {
            var session = new ClientSession(server, userName, password);
            session.Client.ConnectAsync().Wait();
            return session;
        }
    }

    /// <summary>
    /// A server of their own for the client's services, whose sessions and pushes stay apart from
    /// the server tests'.
    /// </summary>
    public sealed class ClientServerFixture : ServerFixture
    {
        public ClientServerFixture() : base("ClientServer")
        {
        }
    }

    [CollectionDefinition("Client server")]
    public class ClientServerCollection : ICollectionFixture<ClientServerFixture>
    {
    }
}
