/*
 * Prism events for login state, requests for a user's details or history keyed by a string,
 * favorite and incoming-conversation toggles, user filtering and user selection.
 */
using System.Collections.Generic;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Prism.Events;

namespace Bravinex.Communicator.Infrastructure.Events
{
    public class UserEvents
    {
        public class LoggedInEvent : PubSubEvent<bool>
        {
        }

        public class RequestDetailsEvent : PubSubEvent<string>
        {
        }

        public class RequestHistoryEvent : PubSubEvent<string>
        {
        }

        public class RequestSetFavoriteEvent : PubSubEvent<bool>
        {
        }

        /// <summary>
        /// Used to toggle the Incoming conversations
        /// </summary>
        public class IncomingConversationEvent : PubSubEvent<bool>
        {
        }

        public class UserFilterEvent : PubSubEvent<UserFilter>
        {
        }

        public class SelectedUsersEvent : PubSubEvent<SelectedUsersMessage>
        {
        }

        public struct SelectedUsersMessage
        {
            /// <summary>
            /// requestId defaults to an empty string, but a default-constructed struct leaves both
            /// Users and RequestId null, so subscribers may see either.
            /// </summary>
            public SelectedUsersMessage(List<string> users, string requestId = "")
            {
                Users = users;
                RequestId = requestId;
            }

            public List<string> Users { get; set; }
            public string RequestId { get; set; }
        }
    }
}
