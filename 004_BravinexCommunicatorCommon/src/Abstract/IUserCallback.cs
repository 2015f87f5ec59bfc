using System.Collections.Generic;
using System.ServiceModel;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Common.Abstract
{
    /// <summary>
    /// Server-to-client pushes over the messenger session. Operations that are not one-way block
    /// the server until the client returns.
    /// </summary>
    public interface IUserCallback
    {
        /// <summary>
        /// Request-reply, so the server can see whether the client still answers.
        /// </summary>
        [OperationContract]
        bool Ping();
        [OperationContract]
        void OnConversationStarted(Conversation conversation);
        [OperationContract]
        void OnMsgRecieved(int conversationId, Message message);
        [OperationContract(IsOneWay = true)]
        void OnUserTyping(int conversationId, string userId);
        [OperationContract]
        void OnStatementRecieved(Statement statement);
        [OperationContract]
        void OnTicketRecieved(DownloadTicket ticket);
        [OperationContract]
        void OnUserJoinedConversation(int conversationId, string userId);
        [OperationContract]
        void OnUserLeftConversation(int conversationId, string userId);

        [OperationContract]
        void OnMediaConferenceStarted(string authorId, int conversationId);
        /// <summary>
        /// Media-conference callbacks identify the conversation by a string id, while chat
        /// callbacks use an int.
        /// </summary>
        [OperationContract]
        void OnMediaConferenceEnded(string conversationId);
        [OperationContract]
        void OnUserJoinedMediaConference(string conversationId, string userId);
        [OperationContract]
        void OnUserLeftMediaConference(string conversationId, string userId);
        [OperationContract]
        void OnUserUpdatedConfrenceSettings(string conversationId, string userId, ConferenceUserSettings settings);

        [OperationContract(IsOneWay = true)]
        void OnStatusChanged(string userId, Status status);
        [OperationContract(IsOneWay = true)]
        void OnStatusesChanged(Dictionary<string, Status> statuses);

        [OperationContract]
        void OnStatusTextChanged(string userId, string text);

        /// <summary>
        /// One-way, so the server does not wait on each audio or video chunk.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RecieveVoice(string conversationId, string authorId, byte[] voiceBytes);
        [OperationContract(IsOneWay = true)]
        void RecieveVideoFrame(string conversationId, string authorId, byte[] videoBytes);

        /// <summary>
        /// One-way notice that the server has closed this session.
        /// </summary>
        [OperationContract(IsOneWay =true)]
        void OnSessionTerminated();

        [OperationContract]
        void OnAppointmentChanged(AppointmentDTO appointment, CRUDChangeType changeType);
    }
}
