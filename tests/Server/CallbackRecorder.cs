using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace Bravinex.Tests.Server
{
    /// <summary>
    /// A client's callback that keeps every push it receives, by name and arguments.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class CallbackRecorder : IUserCallback
    {
        public ConcurrentQueue<(string Name, object[] Args)> Received { get; } = new ConcurrentQueue<(string, object[])>();

        /// <summary>The arguments of the first push of that name that matches, waited for.</summary>
        public object[] WaitFor(string name, Func<object[], bool> matches = null)
        {
            object[] found = null;
            ServerFixture.WaitUntil(() => (found = Received.FirstOrDefault(r => r.Name == name && (matches == null || matches(r.Args))).Args) != null, TimeSpan.FromSeconds(20));
            return found;
        }

        private void Keep(string name, params object[] args) => Received.Enqueue((name, args));

        public bool Ping() => true;
        public void OnConversationStarted(Conversation conversation) => Keep(nameof(OnConversationStarted), conversation);
        public void OnMsgRecieved(int conversationId, Message message) => Keep(nameof(OnMsgRecieved), conversationId, message);
        public void OnUserTyping(int conversationId, string userId) => Keep(nameof(OnUserTyping), conversationId, userId);
        public void OnStatementRecieved(Statement statement) => Keep(nameof(OnStatementRecieved), statement);
        public void OnTicketRecieved(DownloadTicket ticket) => Keep(nameof(OnTicketRecieved), ticket);
        public void OnUserJoinedConversation(int conversationId, string userId) => Keep(nameof(OnUserJoinedConversation), conversationId, userId);
        public void OnUserLeftConversation(int conversationId, string userId) => Keep(nameof(OnUserLeftConversation), conversationId, userId);
        public void OnMediaConferenceStarted(string authorId, int conversationId) => Keep(nameof(OnMediaConferenceStarted), authorId, conversationId);
        public void OnMediaConferenceEnded(string conversationId) => Keep(nameof(OnMediaConferenceEnded), conversationId);
        public void OnUserJoinedMediaConference(string conversationId, string userId) => Keep(nameof(OnUserJoinedMediaConference), conversationId, userId);
        public void OnUserLeftMediaConference(string conversationId, string userId) => Keep(nameof(OnUserLeftMediaConference), conversationId, userId);
        public void OnUserUpdatedConfrenceSettings(string conversationId, string userId, ConferenceUserSettings settings) => Keep(nameof(OnUserUpdatedConfrenceSettings), conversationId, userId, settings);
        public void OnStatusChanged(string userId, Status status) => Keep(nameof(OnStatusChanged), userId, status);
        public void OnStatusesChanged(Dictionary<string, Status> statuses) => Keep(nameof(OnStatusesChanged), statuses);
        public void OnStatusTextChanged(string userId, string text) => Keep(nameof(OnStatusTextChanged), userId, text);
        public void RecieveVoice(string conversationId, string authorId, byte[] voiceBytes) => Keep(nameof(RecieveVoice), conversationId, authorId, voiceBytes);
        public void RecieveVideoFrame(string conversationId, string authorId, byte[] videoBytes) => Keep(nameof(RecieveVideoFrame), conversationId, authorId, videoBytes);
        public void OnSessionTerminated() => Keep(nameof(OnSessionTerminated));
        public void OnAppointmentChanged(AppointmentDTO appointment, CRUDChangeType changeType) => Keep(nameof(OnAppointmentChanged), appointment, changeType);
    }
}
