using Bravinex.Communicator.Common.Abstract;
using System;
using System.ServiceModel;

namespace Bravinex.Communicator.Server.Model.Clients
{
    /// <summary>
    /// A logged-in client: its user, its session and the callback channel the server pushes to.
    /// </summary>
    public class Client
    {
        private readonly IUserCallback callback;

        public Client(string userId, string sessionId, IUserCallback callback, string version)
        {
            UserId = userId;
            SessionId = sessionId;
            this.callback = callback;
            Version = version;
        }

        public string UserId { get; private set; }

        public string SessionId { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// The callback channel itself, to close or abort it.
        /// </summary>
        public ICommunicationObject Callback => (ICommunicationObject)callback;

        /// <summary>
        /// Raised when a push fails, with the client and its user id.
        /// </summary>
        public event Action<Client, string> Failed;

        /// <summary>
        /// Pushes to the client; false when the channel fails, after Failed is raised.
        /// </summary>
        public bool Notify(Action<IUserCallback> notification)
        {
            try
            {
                notification(callback);
                return true;
            }
            catch (Exception)
            {
                Failed?.Invoke(this, UserId);
                return false;
            }
        }
    }
}
