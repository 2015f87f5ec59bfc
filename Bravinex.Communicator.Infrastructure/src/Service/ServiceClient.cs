/*
 * Keeps one logged-in connection to the remote IServiceMessenger service and sends calls through
 * it, with retries and automatic reconnection. SetConnectionParameters must run before
 * ConnectAsync. ConnectAsync opens the TCP channel on a pool thread, logs in with the client
 * version, builds the RemoteRepository and a ServerCaller, then initializes each registered
 * service. Call and CallAsync pass each request through that ServerCaller and retry failures after
 * a pause. When the caller raises CallFailed, Reconnect repeats the same connection step every 15
 * seconds. The session id from the first login is kept, and a reconnect that gets a different one
 * ends with FailedSessionChanged.
 */
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.SharedModel.Security.Credentials;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Events;
using System;
using System.Collections.Generic;

using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class ServiceClient
    {
        #region Public Enums

        /// <summary>
        /// Reported through OnConnectionRestoreEnded when Reconnect stops. Success follows a fresh
        /// login with the same session id; FailedSessionChanged means the server handed out a
        /// different session.
        /// </summary>
        public enum ConnectionRestoreResult
        {
            Success,
            Fail,
            FailedSessionChanged
        }

        /// <summary>
        /// Passed as a number to the restarted client, which tells the user why. Manual is the
        /// user's logout (LogoutAction); OtherLocation is the account signed in elsewhere
        /// (OtherUserLogedIn).
        /// </summary>
        public enum LogoutReason
        {
            None,
            LogoutAction,
            ServerRestart,
            OtherUserLogedIn,
            NetworkDisconnection,
            Manual = LogoutAction,
            OtherLocation = OtherUserLogedIn
        }
        #endregion Public Enums

        #region Public Events

        public event ConnectionRestoreEndedHandler OnConnectionRestoreEnded;

        /// <summary>
        /// Raised at the start of Reconnect, before the old channel is closed. Exceptions from
        /// handlers are swallowed so they cannot stop the reconnect.
        /// </summary>
        public event Action OnConnectionLost;

        public event Action OnLogedOut;

        /// <summary>
        /// Raised only by ConnectAsync, after every registered service is initialized; Reconnect
        /// does not raise it again.
        /// </summary>
        public event Action OnServicesLoaded;

        #endregion Public Events

        #region Public Delegates

        public delegate void ConnectionRestoreEndedHandler(ConnectionRestoreResult restoreResult);

        #endregion Public Delegates

        #region Public Properties
        public SemaphoreSlim ReconnectLimiter { get; } = new SemaphoreSlim(1);
        public RemoteRepository RemoteRepository { get; private set; }

        public IServiceMessenger Service { get; private set; }

        public bool UseWindowsAuthentication { get; private set; }

        public bool IsReconnecting { get; private set; }

        /// <summary>
        /// A null serviceCaller makes the comparison null == false, so this reads false before the
        /// first connection.
        /// </summary>
        public bool IsConnected => this.serviceCaller?.IsTerminated == false;
        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Services registered here are initialized on each ConnectAsync and disposed on Logout.
        /// One added after ConnectAsync stays uninitialized until the next ConnectAsync.
        /// </summary>
        private List<IService> services = new List<IService>();
        /// <summary>
        /// Pause in milliseconds between reconnect attempts in Reconnect.
        /// </summary>
        private const int ReconnectDelay = 15000;
        private string clientVersion;
        private ConnectionParameters connectionParams;
        private UserNamePasswdCredentials credentials;
        private ServerCaller<IServiceMessenger> serviceCaller;
        private TcpClient<IServiceMessenger> serviceClient;
        /// <summary>
        /// PreviousSessionId stays Guid.Empty until the first successful login. After that, every
        /// login must return the same id.
        /// </summary>
        private Guid SessionId;
        private Guid PreviousSessionId;

        /// <summary>
        /// Used both as the retry limit and as the pause in milliseconds between retries, so each
        /// retry waits one second.
        /// </summary>
        private const int ServerCallMaxRetries = 1000;

        #endregion Private Fields

        #region Public Constructors

        public ServiceClient(string clientVersion = "")
        {
            this.clientVersion = clientVersion;
        }

        #endregion Public Constructors

        #region Public Methods

        public void AddManagableService(IService service)
        {
            this.services.Add(service);
        }

        /// <summary>
        /// Makes one call, then up to 1001 retries while the result is unsuccessful, so at most
        /// 1002 calls with the default start of 0. When all fail it returns without an error, so
        /// the caller cannot tell a failed call from a successful one.
        /// </summary>
        public void Call(Action<IServiceMessenger> Action, int curentRetry = 0)
        {
            var res = this.serviceCaller.Call(Action);
            while (!res.Success && curentRetry <= ServerCallMaxRetries)
            {
                curentRetry++;
                Thread.Sleep(ServerCallMaxRetries);
                res = this.serviceCaller.Call(Action);
            }
        }

        /// <summary>
        /// The do-while increments after each call and stops once the counter passes 1000. Starting
        /// at 0, that allows up to 1001 calls; starting at 995, it allows six. No pause follows the
        /// final attempt. If every attempt fails, the last result's ReturnValue is returned.
        /// </summary>
        public T Call<T>(Func<IServiceMessenger, T> Function, int curentRetry = 0)
        {
            ServerCallResult<T> res;
            do
            {
                res = this.serviceCaller.Call<T>(Function);
                curentRetry++;
                if (!res.Success && curentRetry <= ServerCallMaxRetries)
                    Thread.Sleep(ServerCallMaxRetries);

            } while (!res.Success && curentRetry <= ServerCallMaxRetries);

            return res.ReturnValue;
        }

        /// <summary>
        /// Same retry scheme as the generic overloads, but Task.Delay is awaited instead of
        /// blocking the thread.
        /// </summary>
        public async Task CallAsync(Action<IServiceMessenger> Action, int curentRetry = 0)
        {
            ServerCallResult res;
            do
            {
                res = await this.serviceCaller.CallAsync(Action);
                curentRetry++;
                if (!res.Success && curentRetry <= ServerCallMaxRetries)
                    await Task.Delay(ServerCallMaxRetries);

            } while (!res.Success && curentRetry <= ServerCallMaxRetries);
        }

        public async Task<T> CallAsync<T>(Func<IServiceMessenger, T> Function, int curentRetry = 0)
        {
            ServerCallResult<T> res;
            do
            {
                res = await this.serviceCaller.CallAsync<T>(Function);
                curentRetry++;
                if (!res.Success && curentRetry <= ServerCallMaxRetries)
                    await Task.Delay(ServerCallMaxRetries);

            } while (!res.Success && curentRetry <= ServerCallMaxRetries);

            return res.ReturnValue;
        }

        public async Task CallAsync(Func<IServiceMessenger, Task> Action, int curentRetry = 0)
        {
            ServerCallResult res;
            do
            {
                res = await this.serviceCaller.CallAsync(Action);
                curentRetry++;
                if (!res.Success && curentRetry <= ServerCallMaxRetries)
                    await Task.Delay(ServerCallMaxRetries);

            } while (!res.Success && curentRetry <= ServerCallMaxRetries);
        }

        public async Task<T> CallAsync<T>(Func<IServiceMessenger, Task<T>> Function, int curentRetry = 0)
        {
            ServerCallResult<T> res;
            do
            {
                res = await this.serviceCaller.CallAsync<T>(Function);
                curentRetry++;
                if (!res.Success && curentRetry <= ServerCallMaxRetries)
                    await Task.Delay(ServerCallMaxRetries);

            } while (!res.Success && curentRetry <= ServerCallMaxRetries);

            return res.ReturnValue;
        }

        /// <summary>
        /// Exceptions from InitializeConnectionAsync, including SessionChangedException, propagate
        /// before any service is initialized. Otherwise the result is always true.
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            LogTools.Logger.LogMessage("Connecting");
            await this.InitializeConnectionAsync();
            this.services.ForEach(s => s.Initialize());
            this.OnServicesLoaded?.Invoke();

            return true;
        }

        /// <summary>
        /// Tears down only when the channel is open: it logs out on the server, disposes the
        /// services and the caller, then closes the channel. OnLogedOut fires even when the channel
        /// was not open. Every exception is swallowed, and the method always returns true. A null
        /// serviceClient throws before OnLogedOut, so the event is skipped.
        /// </summary>
        public bool Logout()
        {
            try
            {
                if (this.serviceClient.ChannelState == CommunicationState.Opened)
                {
                    this.Service.Logout();
                    this.services.ForEach(s => s.Dispose());
                    this.serviceCaller.Dispose();
                    this.serviceClient.Close();
                }
                this.OnLogedOut?.Invoke();
            }
            catch { }

            return true;
        }

        /// <summary>
        /// The stored values are reused by every later connect and reconnect. Leaving
        /// manualAuthentication false turns Windows authentication on.
        /// </summary>
        public void SetConnectionParameters(ConnectionParameters connectionParams, UserNamePasswdCredentials credentials, bool manualAuthentication = false)
        {
            this.connectionParams = connectionParams;
            this.credentials = credentials;
            this.UseWindowsAuthentication = !manualAuthentication;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Runs on a pool thread. It disposes the previous caller and closes the previous channel
        /// before opening a new one, so only one of each is live. The result is always true;
        /// failures arrive as exceptions.
        /// </summary>
        private Task<bool> InitializeConnectionAsync()
        {
            return Task.Run(() =>
            {
                this.serviceCaller?.Dispose();
                this.EnsureConnectionClosed();
                this.serviceClient = new TcpClient<IServiceMessenger>(this.connectionParams, this.credentials);
                this.Service = this.serviceClient.Open(this.UseWindowsAuthentication);

                this.SessionId = this.Service.Login(this.clientVersion);

                // The check comes before the repository and caller are rebuilt, so a changed
                // session leaves no new caller behind. PreviousSessionId is not overwritten here,
                // so later attempts keep comparing against the first session.
                if (this.PreviousSessionId != Guid.Empty && this.PreviousSessionId != this.SessionId)
                {
                    LogTools.Logger.LogMessage("Cannot connect - session changed");
                    throw new SessionChangedException();
                }

                this.PreviousSessionId = this.SessionId;

                this.RemoteRepository = new RemoteRepository(this.Service, this);
                this.serviceCaller = new ServerCaller<IServiceMessenger>(this.Service, c => c.IsAlive());
                // Each new caller subscribes Reconnect, so a failed call on the current connection
                // starts recovery without awaiting it.
                this.serviceCaller.CallFailed += async () => await this.Reconnect();
                return true;
            });
        }

        public void EnsureConnectionClosed()
        {
            try
            {
                this.serviceClient?.Close();
            }
            catch { }
        }

        /// <summary>
        /// The IsReconnecting flag makes a second trigger return at once while a reconnect is
        /// running. Open or login errors wait ReconnectDelay and try again with no limit. Only a
        /// changed session ends the loop without a connection. Services are not initialized again
        /// here.
        /// </summary>
        public async Task Reconnect()
        {
            try
            {
                if (this.IsReconnecting)
                {
                    return;
                }

                this.IsReconnecting = true;

                LogTools.Logger.LogMessage("Connection lost reconnecting");
                try { this.OnConnectionLost?.Invoke(); } catch { }

                this.EnsureConnectionClosed();
                var connected = false;
                while (!connected)
                {
                    try
                    {
                        connected = await this.InitializeConnectionAsync();
                        if (connected)
                        {
                            this.OnConnectionRestoreEnded?.Invoke(ConnectionRestoreResult.Success);
                            LogTools.Logger.LogMessage("Reconnect success");
                            break;
                        }

                        // InitializeConnectionAsync returns true or throws, so this wait runs only
                        // if it ever returns false.
                        await Task.Delay(ReconnectDelay);
                    }
                    catch (SessionChangedException)
                    {
                        LogTools.Logger.LogMessage("Reconnect failed - session changed");
                        this.OnConnectionRestoreEnded?.Invoke(ConnectionRestoreResult.FailedSessionChanged);
                        break;
                    }
                    catch (Exception)
                    {
                        await Task.Delay(ReconnectDelay);
                    }
                }
            }
            finally
            {
                // Cleared on every exit path, so a later CallFailed can start a new reconnect.
                this.IsReconnecting = false;
            }
        }

        private static object reconnectLock = new object();
        private static SemaphoreSlim recSem = new SemaphoreSlim(0, 1);

        public class SessionChangedException : Exception
        {
            public SessionChangedException() { }
        }

        #endregion Private Methods
    }
}
