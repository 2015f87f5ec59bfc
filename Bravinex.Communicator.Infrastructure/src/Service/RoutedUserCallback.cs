/*
 * Receives callbacks from the server and republishes each one as a Prism event through the shared
 * event aggregator. Calls that carry several arguments are first wrapped into small payload
 * objects. Because the callback behavior does not use the synchronization context, the events are
 * published on the thread the callback arrives on. Subscribers that touch the UI must therefore
 * marshal to it themselves or subscribe with the UI thread option.
 */
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Events;
using Prism.Events;
using System.Collections.Generic;
using System.ServiceModel;

namespace Bravinex.Communicator.Infrastructure.Service
{
    /// <summary>
    /// Because callbacks are not posted to the captured synchronization context, they can still run
    /// while the UI thread is blocked in a call to the service. Exception details are included in
    /// the faults sent back.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
    public class RoutedUserCallback : IUserCallback
    {
        #region Private Fields

        private IEventAggregator agregator;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// The aggregator is the only state here, and each handler fetches its event from it on
        /// every call.
        /// </summary>
        public RoutedUserCallback(IEventAggregator agregator)
        {
            this.agregator = agregator;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// This always answers true, so merely getting a reply shows that the callback channel
        /// works.
        /// </summary>
        public bool Ping()
        {
            return true;
        }

        public void OnConversationStarted(Conversation conversation)
        {
            this.agregator.GetEvent<ConversationStartedEvent>().Publish(conversation);
        }

        /// <summary>
        /// The conversation id and the message are combined into one payload, because a Prism event
        /// carries a single argument.
        /// </summary>
        public void OnMsgRecieved(int conversationId, Message msg)
        {
            this.agregator.GetEvent<MsgRecievedEvent>().Publish(new ConversationMessage(conversationId, msg));
        }

        public void OnUserTyping(int conversationId, string userId)
        {
            this.agregator.GetEvent<UserTypingEvent>().Publish(new UserTyping(conversationId, userId));
        }

        public void OnStatementRecieved(Statement statement)
        {
            this.agregator.GetEvent<StatementRecievedEvent>().Publish(statement);
        }

        public void OnTicketRecieved(DownloadTicket ticket)
        {
            this.agregator.GetEvent<TicketRecievedEvent>().Publish(ticket);
        }

        /// <summary>
        /// Joining and leaving both publish a ConversationUser, so subscribers tell the two cases
        /// apart only by the event type.
        /// </summary>
        public void OnUserJoinedConversation(int id, string userId)
        {
            this.agregator.GetEvent<JoinedConversationEvent>().Publish(new ConversationUser(id, userId));
        }

        public void OnUserLeftConversation(int id, string userId)
        {
            this.agregator.GetEvent<LeftConversationEvent>().Publish(new ConversationUser(id, userId));
        }

        /// <summary>
        /// Here the author id is passed in as the user of the payload.
        /// </summary>
        public void OnMediaConferenceStarted(string authorId, int conversationId)
        {
            this.agregator.GetEvent<ConferenceStartedEvent>().Publish(new ConversationUser(conversationId, authorId));
        }

        public void OnMediaConferenceEnded(string conversationId)
        {
        }

        /// <summary>
        /// The id arrives as text but the payload needs an int, so int.Parse throws FormatException
        /// for input such as "abc" or an empty string, and nothing is published.
        /// </summary>
        public void OnUserJoinedMediaConference(string conversationId, string userId)
        {
            this.agregator.GetEvent<JoinedConferenceEvent>().Publish(new ConversationUser(int.Parse(conversationId), userId));
        }

        public void OnUserLeftMediaConference(string conversationId, string userId)
        {
            this.agregator.GetEvent<LeftConferenceEvent>().Publish(new ConversationUser(int.Parse(conversationId), userId));
        }

        public void OnUserUpdatedConfrenceSettings(string conversationId, string userId, ConferenceUserSettings settings)
        {
        }

        public void OnStatusChanged(string userId, Status status)
        {
            this.agregator.GetEvent<StatusChangedEvent>().Publish(new UserStatus(userId, status));
        }

        public void OnStatusTextChanged(string userId, string text)
        {
            this.agregator.GetEvent<StatusTextChangedEvent>().Publish(new UserText(userId, text));
        }

        /// <summary>
        /// The same parsing rule applies, so an id that is not numeric throws before anything is
        /// published.
        /// </summary>
        public void RecieveVoice(string conversationId, string authorId, byte[] voiceBytes)
        {
            this.agregator.GetEvent<VoiceRecievedEvent>().Publish(new ConversationPayload(int.Parse(conversationId), authorId, voiceBytes));
        }

        public void RecieveVideoFrame(string conversationId, string authorId, byte[] videoBytes)
        {
            this.agregator.GetEvent<VoiceRecievedEvent>().Publish(new ConversationPayload(int.Parse(conversationId), authorId, videoBytes));
        }

        public void OnSessionTerminated()
        {
            // The event is published with a null payload, so subscribers can rely only on the fact
            // that it fired.
            this.agregator.GetEvent<SessionTerminatedEvent>().Publish(null);
        }

        public void OnAppointmentChanged(AppointmentDTO appointment, CRUDChangeType changeType)
        {
            this.agregator.GetEvent<AppointmentChangedEvent>().Publish(new AppointmentChangedPayload(appointment, changeType));
        }

        /// <summary>
        /// A batch is split into one StatusChangedEvent per user, so subscribers handle it exactly
        /// like separate OnStatusChanged calls. An empty dictionary publishes nothing, and a null
        /// one throws.
        /// </summary>
        public void OnStatusesChanged(Dictionary<string, Status> statuses)
        {
            foreach (var s in statuses)
            {
                this.agregator.GetEvent<StatusChangedEvent>().Publish(new UserStatus(s.Key, s.Value));
            }
        }

        #endregion Public Methods
    }
}
