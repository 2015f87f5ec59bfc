using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Bravinex.Communicator.Server.Model.Clients
{
    /// <summary>
    /// The logged-in clients, one per user, each with the session and callback channel of the call
    /// that logged it in.
    /// </summary>
    public class ClientManager
    {
        private readonly ConcurrentDictionary<string, Client> clients = new ConcurrentDictionary<string, Client>();

        /// <summary>
        /// Raised when a push to a client fails, with the client and its user id.
        /// </summary>
        public event Action<Client, string> CallbackProblemOccurred;

        /// <summary>
        /// Registers the calling session's callback channel as the user's client, replacing an
        /// earlier one.
        /// </summary>
        public void Login(string userId, string version)
        {
            var context = OperationContext.Current;
            var client = new Client(userId, context.SessionId, context.GetCallbackChannel<IUserCallback>(), version);
            client.Failed += (c, id) => CallbackProblemOccurred?.Invoke(c, id);
            clients[userId] = client;
        }

        public void Logout(EFUser user)
        {
            clients.TryRemove(user.UserId, out _);
        }

        /// <summary>
        /// Removes the client of the given session; a newer session of the same user stays.
        /// </summary>
        public void Logout(string sessionId)
        {
            foreach (var client in clients.Values.Where(c => c.SessionId == sessionId))
            {
                ((ICollection<KeyValuePair<string, Client>>)clients).Remove(new KeyValuePair<string, Client>(client.UserId, client));
            }
        }

        public bool IsRegistred(string userId)
        {
            return userId != null && clients.ContainsKey(userId);
        }

        public Client GetClient(string userId)
        {
            return userId != null && clients.TryGetValue(userId, out var client) ? client : null;
        }

        public Client GetClient(EFUser user)
        {
            return GetClient(user?.UserId);
        }

        /// <summary>
        /// The clients of those of the users who are logged in.
        /// </summary>
        public IEnumerable<Client> GetClients(IEnumerable<string> userIds)
        {
            return userIds.Select(GetClient).Where(c => c != null).ToList();
        }

        public string GetUserIdForSessionId(string sessionId)
        {
            return clients.Values.FirstOrDefault(c => c.SessionId == sessionId)?.UserId;
        }

        public bool NotifyClient(Client client, Action<IUserCallback> notification)
        {
            return client.Notify(notification);
        }
    }
}
