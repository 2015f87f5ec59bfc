using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.DAL.Concrete;
using Bravinex.Communicator.Server.Extensions;
using Bravinex.Communicator.Server.Model;
using Bravinex.Communicator.Server.Model.Clients;
using Bravinex.Communicator.Server.Model.Connectivity;
using Bravinex.Communicator.Server.Model.Conversations;
using Bravinex.Communicator.Server.Model.Setting;
using Bravinex.Communicator.Server.Model.Statements;
using Bravinex.Communicator.Server.Model.Users;
using Bravinex.Communicator.Server.Model.WelcomeMessages;
using Bravinex.Communicator.Server.Service;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Bravinex.Communicator.Server
{
    /// <summary>
    /// Puts the server together from its settings and runs it: the messenger on
    /// net.tcp://{ServerHost}:{MainPort}/CallbackService (and /CallbackServiceWin for Windows
    /// login), the file transfer on {DownloadPort}, the updater over HTTP on {UpdaterPort}, and the
    /// conference server on {ConferencingPort}.
    /// </summary>
    public class MessengerServer
    {
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private ConferencingService conferencing;

        public void Start()
        {
            var settingsManager = new SettingsManager();
            var settings = settingsManager.Settings;
            MessengerContextFactory.Initialize(settings.DatabaseSettings.IsProviderPostgre() ? Provider.PostgreSql : Provider.SqlCompact);
            using (var context = MessengerContextFactory.Create())
            {
                DbInitializer.SeedIfEmpty(context);
            }
            settingsManager.LoadFromDatabase();

            var clientManager = new ClientManager();
            var userManager = new UserManager(settingsManager, clientManager);
            var conversationManager = new ConversationManager(userManager, clientManager, settingsManager, new MessageFactory());
            var messenger = new ServiceMessenger(settingsManager, clientManager, userManager, new FavoriteContactsManager(), conversationManager,
                new StatementManager(clientManager), new WelcomeMessageManager());
            var validator = new CustomUserNamePasswordValidator(userManager, settingsManager);

            var server = settings.ServerSettings;
            var messengerHost = new ServiceHost(messenger);
            // Mono applies no behaviour attributes, so the error handling is added here.
            messengerHost.Description.Behaviors.Add(new GlobalErrorBehaviorAttribute(typeof(GlobalErrorHandler)));
            // Mono keeps the old limit of ten sessions; these are .NET 4's defaults.
            messengerHost.Description.Behaviors.Add(new ServiceThrottlingBehavior
            {
                MaxConcurrentCalls = 16 * Environment.ProcessorCount,
                MaxConcurrentSessions = 100 * Environment.ProcessorCount,
                MaxConcurrentInstances = 116 * Environment.ProcessorCount,
            });
            // Both addresses share one listener: Mono gives each listen address a socket of its own.
            var listenUri = new Uri(server.FullServiceAddress + "/");
            var binding = ServiceBindings.Messenger();
            foreach (var login in new[] { "CallbackService", "CallbackServiceWin" })
            {
                var endpoint = messengerHost.AddServiceEndpoint(typeof(IServiceMessenger), binding, server.FullServiceAddress + "/" + login, listenUri);
                endpoint.EndpointBehaviors.Add(new CredentialsBehavior(validator, login == "CallbackServiceWin"));
            }
            Open(messengerHost);

            var fileHost = new ServiceHost(new ServiceFileTransfer(settingsManager));
            fileHost.Description.Behaviors.Add(new GlobalErrorBehaviorAttribute(typeof(GlobalErrorHandler)));
            fileHost.AddServiceEndpoint(typeof(IServiceFileTransfer), ServiceBindings.FileTransfer(), server.FullServiceDownloadAddress);
            Open(fileHost);

            var updaterHost = new ServiceHost(new ServiceUpdater(settingsManager));
            updaterHost.Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.Single;
            updaterHost.AddServiceEndpoint(typeof(IServiceUpdater), new WebHttpBinding { TransferMode = TransferMode.Streamed, MaxReceivedMessageSize = int.MaxValue }, "http://" + server.UpdaterServerAddress)
                .EndpointBehaviors.Add(new WebHttpBehavior());
            Open(updaterHost);

            conferencing = new ConferencingService(conversationManager, settingsManager, userManager, clientManager);
            conferencing.OpenConnection();
        }

        public void Stop()
        {
            conferencing?.CloseConnection();
            foreach (var host in hosts)
            {
                host.Abort();
            }
            hosts.Clear();
        }

        private void Open(ServiceHost host)
        {
            host.Open();
            hosts.Add(host);
        }
    }
}
