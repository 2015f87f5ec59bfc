/*
 * Runs the media conference server and relays its events to chat clients. OpenConnection builds
 * the server from the host and conferencing port in the server settings, subscribes to its
 * conference-started event and starts it on a long-running task; CloseConnection stops and
 * disposes it. When a conference starts, its id is read as a conversation id, and every other
 * participant with a connected client is told about it. The class also acts as the server's
 * logger, writing to the shared log.
 */
using System;
using Bravinex.Conferencing.Common.Abstract;
using System.Threading.Tasks;
using Bravinex.Conferencing.Server;
using Bravinex.Communicator.Server.Model;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Communicator.Server.Model.Conversations;
using Bravinex.Communicator.Server.Model.Setting;
using Bravinex.Communicator.Server.Model.Clients;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Abstract;

namespace Bravinex.Communicator.Server.Service
{
    public class ConferencingService : Bravinex.Conferencing.Common.Abstract.ILogger
    {
        private ServerSettings serverSettings;
        private ConferenceServer server;
        private ConversationManager conversations;
        private SettingsManager setttingsManager;
        private UserManager userManager;
        private ClientManager clientManager;

        public ConferencingService(ConversationManager conversationManager, SettingsManager setttingsManager, UserManager userManager,
            ClientManager clientManager)
        {
            this.setttingsManager = setttingsManager;
            this.userManager = userManager;
            this.clientManager = clientManager;
            conversations = conversationManager;
            // The ServerSettings object is captured here rather than fetched again when
            // OpenConnection runs.
            serverSettings = setttingsManager.Settings.ServerSettings;
        }

        public void OpenConnection()
        {
            try
            {
                ConnectionParameters connection = new ConnectionParameters(serverSettings.ServerHost, serverSettings.ConferencingPort);
                server = new ConferenceServer(connection, this);

                server.ConferenceStarted += Server_ConferenceStarted;

                // Start runs on its own long-running task, so this call returns at once; only
                // failures while building the server reach the catch below.
                Task.Factory.StartNew(server.Start, TaskCreationOptions.LongRunning);
            }
            catch (Exception e)
            {
                Tools.Logger.LogMessage("Failed start Conference Server: " + e.ToString());
                throw e;
            }
        }

        private void Server_ConferenceStarted(object sender, ConferenceArgs e)
        {
            Conference conference = e.Item;

            // The conference id must be a decimal integer matching a conversation id: "42" looks
            // up conversation 42, and a non-numeric id throws FormatException.
            EFConversation conversation = conversations.GetActiveConversationWithParticipantsById(Int32.Parse(conference.Id));

            if (conversation != null)
            {
                foreach (EFUserConversation participant in conversation.Participants)
                {
                    // The author is skipped, and participants without a connected client get no
                    // notification.
                    if (participant.UserRefId != e.AuthorId)
                    {
                        var client = clientManager.GetClient(participant.UserRefId);
                        if (client != null)
                        {
                            clientManager.NotifyClient(client, (IUserCallback c) =>
                            {
                                c.OnMediaConferenceStarted(e.AuthorId, Int32.Parse(conference.Id));
                            });
                        }
                    }
                }
            }
        }

        public void CloseConnection()
        {
            try
            {
                // If OpenConnection never ran, server is null and the resulting exception is
                // logged instead of thrown.
                server.Stop();
                server.Dispose();
            }
            catch (Exception e)
            {
                Tools.Logger.LogMessage("Failed stopping Conference Server: " + e.ToString());
            }
        }

        public void LogInfo(string message)
        {
            Tools.Logger.LogMessage("Conference Debug: " + message);
        }

        public void LogError(string message)
        {
            Tools.Logger.LogMessage("Conference Error: " + message);
        }

    }
}
