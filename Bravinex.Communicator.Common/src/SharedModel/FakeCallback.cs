/*
 * Implements IUserCallback with empty handlers: Ping answers true and every other server
 * notification is accepted and ignored, so a client can hold a callback object that acts on
 * nothing.
 */
using System.Collections.Generic;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Conversation = Bravinex.Communicator.Common.DTO.Conversation;

namespace Bravinex.Communicator.Common.SharedModel
{
    using System.ServiceModel;

    /// <summary>
    /// With UseSynchronizationContext false, WCF runs these callbacks on its own threads instead of
    /// posting them to the creating thread's synchronization context, so a call never waits on a UI
    /// thread.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class FakeCallback : IUserCallback
    {
        /// <summary>
        /// Returns true unconditionally, so a liveness check through this object always succeeds.
        /// </summary>
        public bool Ping()
        {
            return true;
        }

        /// <summary>
        /// Conversation, status and message events up to OnStatusTextChanged do nothing.
        /// </summary>
        public void OnConversationStarted(Conversation conversation)
        {
        }

        public void OnStatusChanged(string userId, Status status)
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

        public void OnStatementRecieved(Statement statement)
        {
        }

        public void OnTicketRecieved(DownloadTicket ticket)
        {
        }

        public void OnStatusTextChanged(string userId, string text)
        {
        }

        /// <summary>
        /// Voice and video bytes are dropped; nothing is stored or forwarded.
        /// </summary>
        public void RecieveVoice(string conversationId, string authorId, byte[] voiceBytes)
        {
        }

        public void RecieveVideoFrame(string conversationId, string authorId, byte[] videoBytes)
        {
        }

        /// <summary>
        /// A conference start is ignored, like the end, join, leave and settings events that
        /// follow.
        /// </summary>
        public void OnMediaConferenceStarted(string conversationId, int authorId)
        {
        }

        public void OnMediaConferenceEnded(string conversationId)
        {
            // Do nothing
        }

        public void OnUserJoinedMediaConference(string conversationId, string userId)
        {
            // Do nothing
        }

        public void OnUserLeftMediaConference(string conversationId, string userId)
        {
            // Do nothing
        }

        public void OnUserUpdatedConfrenceSettings(string conversationId, string userId, ConferenceUserSettings settings)
        {
            // Do nothing
        }

        public void OnSessionTerminated()
        {
            // Do nothing
        }
        
        public void OnUserTyping(int conversationId, string userId)
        {
            // Do nothing
        }

        /// <summary>
        /// Appointment changes and bulk status updates are ignored as well.
        /// </summary>
        public void OnAppointmentChanged(AppointmentDTO appointment, CRUDChangeType changeType)
        {
            // Do nothing
        }

        public void OnStatusesChanged(Dictionary<string, Status> statuses)
        {
            // Do nothing
        }

    }
}
