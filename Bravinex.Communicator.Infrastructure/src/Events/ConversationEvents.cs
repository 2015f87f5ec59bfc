/*
 * Prism events for conversation selection, starting a conversation from selected users with an
 * untyped object payload, and filter changes.
 */
using Prism.Events;
using Bravinex.Communicator.Infrastructure.Model.Conversations;

namespace Bravinex.Communicator.Infrastructure.Events
{
    public class ConversationEvents
    {
        public class SelectedEvent : PubSubEvent<ExtendedConversation> { }
        public class StartWithSelectedUsersEvent : PubSubEvent<object> { }
        public class ConversationFilterEvent : PubSubEvent<ConversationFilter> { }
    }
}
