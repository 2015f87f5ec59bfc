/*
 * Keeps one messenger service connection per console user name in a process-wide concurrent
 * dictionary. The static constructor reads the server address and client certificate once from the
 * data directory. ClientForUser checks the stored client and replaces it with a fresh connection,
 * reusing the remembered password, when the check throws or the channel reports it is
 * disconnected. HasClient wraps this lookup and reports the connection state. MessengerClient
 * opens a TcpClient channel over IServiceMessenger with a callback whose handlers do nothing.
 * AddClient must have stored a user before ClientForUser can return a client for them.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Bravinex.Communicator.Common.DBEntities;
using Aqua.Dynamic;
using Remote.Linq;
using Remote.Linq.Expressions;

namespace Bravinex.Communicator.Management.Models
{
    public static class CommunicatorConnection
    {
        /// <summary>
        /// Keyed by user name and shared by every caller, so entries change only through the
        /// dictionary's atomic TryAdd, TryRemove and TryGetValue.
        /// </summary>
        public static ConcurrentDictionary<string, MessengerClient> Clients { get; set; }

        public static string certPath;
        private static X509Certificate2 clientCertificate;
        private static Uri address;

        /// <summary>
        /// Returns null when no stored client carries this user name; the match uses
        /// MessengerClient.UserName, while the lookups below use the key, which AddClient sets to
        /// the same name.
        /// </summary>
        public static MessengerClient ClientForUser(string userName)
        {
            if (Clients.Any(c => c.Value.UserName == userName))
            {
                var oldClient = Clients[userName];
                var currentPass = oldClient.Password;
                try
                {
                    // An exception from IsAlive is taken as a dead channel.
                    oldClient.messenger.IsAlive();
                }
                catch
                {
                    // Rebuilt with the remembered password so the user need not log in again; if
                    // AddClient throws here, the exception leaves ClientForUser.
                    Clients.TryRemove(userName, out oldClient);
                    AddClient(userName, currentPass);
                    Clients.TryGetValue(userName, out oldClient);
                }
                // Catches channels that did not throw but whose client reports not connected; this
                // path logs out and closes before reconnecting.
                if (!oldClient.IsConnected())
                {
                    RemoveClient(userName);
                    AddClient(userName, currentPass);
                }
                MessengerClient client;
                // Reads the dictionary again because either branch above may have swapped the
                // entry.
                Clients.TryGetValue(userName, out client);
                return client;
            }
            return null;
        }

        public static void AddClient(string username,string password)
        {
            // Construction opens the channel at once, and the IsAlive call proves the server
            // answers before the client is stored. A failed login or bad address therefore stores
            // nothing, and the exception reaches the caller.
            MessengerClient client = new MessengerClient(address, username, password, clientCertificate);
            try
            {
                client.messenger.IsAlive();
                // TryAdd keeps any existing entry under the same name and returns false without
                // replacing it.
                Clients.TryAdd(username, client);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Logout and close failures are swallowed so that the entry is still dropped from the
        /// dictionary.
        /// </summary>
        public static void RemoveClient(string username)
        {
            Clients.TryGetValue(username, out MessengerClient c);
            if (c != null)
            {
                try
                {
                    c.messenger.Logout();
                    c.Close();
                }
                catch
                {
                }
                Clients.TryRemove(username, out c);
            }
            
        }

        static CommunicatorConnection()
        {
            // Made first: the client certificate is not used on Mono (no message security), and a
            // certificate that cannot be read must not leave the console without clients.
            Clients = new ConcurrentDictionary<string, MessengerClient>();
            try
            {
                // settings.txt holds the service URI as its whole text; the parsed address is also
                // appended to test.txt as a log.
                address = new Uri(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), @"settings.txt")));
                using (System.IO.StreamWriter sw = System.IO.File.AppendText(System.IO.Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(),@"test.txt")))
                {
                    sw.WriteLine(address.ToString());
                }
                certPath = System.IO.Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), @"Security\Client.pfx");
                // Any failure while reading settings or the certificate is appended to test.txt
                // and swallowed, so whichever of address and certificate was not yet set stays
                // null for later connections.
                clientCertificate = new X509Certificate2(certPath, "<certificate-password>", X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception e)
            {

                using (System.IO.StreamWriter sw = System.IO.File.AppendText(System.IO.Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory").ToString(), @"test.txt")))
                {
                    sw.WriteLine(e.ToString());
                }
            }
        }

        /// <summary>
        /// Any exception, including a failed reconnect inside ClientForUser, yields false instead
        /// of propagating.
        /// </summary>
        public static bool HasClient(string UserName)
        {
            try
            {
                MessengerClient client = CommunicatorConnection.ClientForUser(UserName);
                if (client != null)
                {
                    return client.IsConnected();
                }
            }
            catch { }
            return false;
        }
    }

    /// <summary>
    /// Keeps the credentials so CommunicatorConnection can rebuild the connection after a drop.
    /// </summary>
    public class MessengerClient
    {
        private TcpClient<IServiceMessenger> client;
        public IUserCallback callback;
        public IServiceMessenger messenger { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }

        public MessengerClient(Uri address, string name, string password, X509Certificate2 cert)
        {
            this.UserName = name;
            this.Password = password;
            // Each client gets its own callback, whose handlers ignore every server notification.
            this.callback = new CallbackDummy();
            client = new TcpClient<IServiceMessenger>(address, callback, cert, name, password);
            // Open returns the service proxy that is used for every call on this connection.
            this.messenger = client.Open();

        }

        public bool IsConnected()
        {
            return client.IsConnected;
        }

        public void Close()
        {
            client.Close();
        }

    }

    public class CallbackDummy : IUserCallback
    {
        /// <summary>
        /// Answers the server's liveness check with true, so the session is kept.
        /// </summary>
        public bool Ping()
        {
            return true;
        }
        public void OnConversationStarted(Conversation conversation)
        {
        }
        public void OnMsgRecieved(int conversationId, Message message)
        {
        }

        public void OnUserJoinedConversation(int conversationId, string userId)
        {
        }

        public void OnUserLeftConversation(int conversationId, string userId)
        {
        }

        public void OnStatusChanged(string userId, Status status)
        {
        }

        public void OnStatementRecieved(Statement statement)
        {
        }

        public void OnTicketRecieved(DownloadTicket ticket)
        {
        }

        public void OnStatusTextChanged(string userId, string text)
        {
        }

        public void RecieveVoice(string conversationId, string authorId, byte[] voiceBytes)
        {
        }

        public void RecieveVideoFrame(string conversationId, string authorId, byte[] videoBytes)
        {
        }

        public void OnMediaConferenceStarted(string conversationId, int authorId)
        {
        }

        public void OnMediaConferenceEnded(string conversationId)
        {
        }

        public void OnUserJoinedMediaConference(string conversationId, string userId)
        {
        }

        public void OnUserLeftMediaConference(string conversationId, string userId)
        {
        }

        public void OnUserUpdatedConfrenceSettings(string conversationId, string userId, ConferenceUserSettings settings)
        {
        }

        public void OnSessionTerminated()
        {
        }

        public void OnUserTyping(int conversationId, string userId)
        {
        }

        public void OnAppointmentChanged(Common.DTO.Calendars.AppointmentDTO appointment, CRUDChangeType changeType)
        {
            
        }

        public void OnStatusesChanged(Dictionary<string, Status> statuses)
        {
           
        }
    }
}
