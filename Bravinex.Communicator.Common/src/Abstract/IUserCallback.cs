/*
 * Declares the callback contract the messenger service uses to push events into a client's
 * session: new conversations and messages, typing, statements, download tickets, membership
 * changes, media conference events with raw voice and video data, status changes, session end and
 * appointment changes. Ping is the only operation declared without IsOneWay, so it is the only
 * push that returns a value.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Common.Abstract
{
    /// <summary>
    /// Server-to-client pushes over the messenger session. Operations that are not one-way block
    /// the server until the client returns. The pushes are one-way: Mono's WCF hands the reply to a
    /// server's callback to the service instead of the waiting call.
    /// </summary>
    public interface IUserCallback
    {
        /// <summary>
        /// Returns a bool the server can read, so a completed call also shows that the client's end
        /// of the channel still answers.
        /// </summary>
        [OperationContract]
        bool Ping();
        [OperationContract(IsOneWay = true)]
        void OnConversationStarted(Conversation conversation);
        [OperationContract(IsOneWay = true)]
        void OnMsgRecieved(int conversationId, Message message);
        [OperationContract(IsOneWay = true)]
        void OnUserTyping(int conversationId, string userId);
        [OperationContract(IsOneWay = true)]
        void OnStatementRecieved(Statement statement);
        [OperationContract(IsOneWay = true)]
        void OnTicketRecieved(DownloadTicket ticket);
        [OperationContract(IsOneWay = true)]
        void OnUserJoinedConversation(int conversationId, string userId);
        [OperationContract(IsOneWay = true)]
        void OnUserLeftConversation(int conversationId, string userId);

        /// <summary>
        /// The conference pushes identify conversations by string, while the messaging pushes above
        /// use int ids.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnMediaConferenceStarted(string authorId, int conversationId);
        [OperationContract(IsOneWay = true)]
        void OnMediaConferenceEnded(string conversationId);
        [OperationContract(IsOneWay = true)]
        void OnUserJoinedMediaConference(string conversationId, string userId);
        [OperationContract(IsOneWay = true)]
        void OnUserLeftMediaConference(string conversationId, string userId);
        [OperationContract(IsOneWay = true)]
        void OnUserUpdatedConfrenceSettings(string conversationId, string userId, ConferenceUserSettings settings);

        [OperationContract(IsOneWay = true)]
        void OnStatusChanged(string userId, Status status);
        /// <summary>
        /// Batch form of OnStatusChanged that carries many statuses, keyed by string, in one push.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnStatusesChanged(Dictionary<string, Status> statuses);

        [OperationContract(IsOneWay = true)]
        void OnStatusTextChanged(string userId, string text);

        /// <summary>
        /// Audio arrives as raw bytes with no format field, so the sender and the receiver must
        /// agree on the encoding.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RecieveVoice(string conversationId, string authorId, byte[] voiceBytes);
        [OperationContract(IsOneWay = true)]
        void RecieveVideoFrame(string conversationId, string authorId, byte[] videoBytes);

        [OperationContract(IsOneWay =true)]
        void OnSessionTerminated();

        /// <summary>
        /// changeType tells whether the appointment was created, updated or deleted.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnAppointmentChanged(AppointmentDTO appointment, CRUDChangeType changeType);
    }
}
