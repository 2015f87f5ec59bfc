/*
 * Runs the conference server on top of the TCP listener base. Each accepted connection is
 * authenticated and wrapped into a conference member. The member then gets its own long-running
 * task, which joins it to its conference and passes every received packet to the shared request
 * handler until the connection drops or the server stops. Starting also launches a maintenance
 * loop that updates stream qualities, pings conferences and removes disconnected users and empty
 * rooms. Stopping disposes the conference service.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using Bravinex.Conferencing.Server.Factory;
using Bravinex.Conferencing.Server.Service;
using Bravinex.Conferencing.Server.Tools;

namespace Bravinex.Conferencing.Server
{
    public class ConferenceServer : TcpServer
    {
        public event EventHandler<ConferenceArgs> ConferenceStarted;

        private ClientAuthenticator clientAuthenticator;
        private ClientRequestHandler requestHandler;
        private TaskFactory taskFactory;
        ConferenceService service;

        /// <summary>
        /// Chains to the other constructor first, so the given logger replaces the default
        /// DebugLogger.
        /// </summary>
        public ConferenceServer(ConnectionParameters connection, Common.Abstract.ILogger logger) : this(connection)
        {
            this.logger = logger;
        }

        Common.Abstract.ILogger logger = new DebugLogger();

        public ConferenceServer(ConnectionParameters connection) : base(connection)
        {
            service = new ConferenceService();
            clientAuthenticator = new ClientAuthenticator();
            requestHandler = new ClientRequestHandler(service);
            taskFactory = new LongRunningTaskFactory(GetCancellationToken());

            // The service's event is raised again on a thread-pool task, so subscribers do not run
            // on the thread that started the conference.
            service.ConferenceStarted += (s, e) =>
             {
                 Task.Run(() => ConferenceStarted?.Invoke(s, e));
             };
        }

        public IEnumerable<Participant> AllClients { get => service.Participants; }

        protected override void OnClientConnected(TcpClient tcpClient)
        {
            ConferenceMember member;

            try
            {
                var client = new ProtoClient<DataPacket>(tcpClient);
                // Authentication runs inside the accept loop, before the next connection is
                // accepted. Only a client that authenticates gets its own processing task.
                var auth = clientAuthenticator.Authenticate(client);
                member = ConferenceMemberFactory.Create(client, auth);

                taskFactory.StartNew(() =>
                {
                    ProcessClientLoopAsync(member, GetCancellationToken());
                });

            }
            catch (Common.Model.Exceptions.ClientAuthenticationException authException)
            {
                logger.LogError($"Failed to login client: {authException}");
            }
            catch (Exception e)
            {
                logger.LogError($"Accept client general Error: {e}");
            }
        }

        protected override void OnStart()
        {
            // A restart comes with a new cancellation token, so the task factory is made anew.
            taskFactory = new LongRunningTaskFactory(GetCancellationToken());
            taskFactory.StartNew(() =>
            {
                MaintenanceLoopAsync(GetCancellationToken());
            });
        }

        protected override void OnStopped()
        {
            service?.Dispose();
        }

        /// <summary>
        /// The loop wakes every 100 ms and hands each maintenance job, with its interval, to
        /// Scheduler. An exception from any job is logged and the loop goes on until the token is
        /// cancelled.
        /// </summary>
        private async void MaintenanceLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    Scheduler.Run(service.UpdateUsersReceivingStreamsQualities).Every(2000);
                    Scheduler.Run(service.PingAllConferences).Every(5000);
                    Scheduler.Run(service.RemoveDisconnectedUsers).Every(1000);
                    Scheduler.Run(service.RemoveEmptyRooms).Every(5000);
                    Scheduler.Run(service.LimitReceivingQualities).Every(5000);

                    await Task.Delay(100);
                }
                catch (Exception e)
                {
                    logger.LogError("Maintenance task error: " + e.ToString());
                }
            }
        }

        private void ProcessClientLoopAsync(ConferenceMember member, CancellationToken token)
        {
            var user = member.User;
            var conferenceId = member.ConferenceId;

            // The user joins its conference and receives the current member list before any of its
            // packets are handled.
            service.AddUserToConference(user, conferenceId);
            user.Send(new RoomMembersPacket(conferenceId, user.GetOtherMembersIds()));

            logger.LogInfo(service.DebugInfo());

            // The loop ends when the participant disconnects, the server token is cancelled, or
            // receiving or handling throws. In every case the user is then removed from the
            // service.
            while (user.IsConnected && !token.IsCancellationRequested)
            {
                try
                {
                    var request = user.Receive();
                    requestHandler.Handle(user, request);
                }
                catch (Exception e)
                {
                    logger.LogError($"Error when processing request: {e}");
                    logger.LogError("Participant will be removed forcefully: " + user?.Id);

                    break;
                }
            }

            service.RemoveUser(user);

            logger.LogInfo("Participant removed: " + user?.Id);
            logger.LogInfo(service.DebugInfo());

        }
    }
}
