using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Bravinex.Communicator.Shared.Models;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Infrastructure.Service
{
    /// <summary>
    /// The conversations the client holds (the server's last ones, read at each connection, and
    /// those started or joined since), grouped by participants into recent contacts. It follows
    /// the server's pushes: new conversations, messages (counted as unread while the user does
    /// not have the conversation open, and notified), participants joining and leaving. The
    /// pushes are handled on the UI thread; so must be the calls that change conversations.
    /// Download tickets are held as DownloadFileMessage, so every view of one shares its download.
    /// </summary>
    public class ConversationRepository : IService
    {
        private readonly ServiceClient client;
        private readonly UserService userService;
        private readonly IEventAggregator aggregator;
        private readonly FileTransferService fileTransferService;
        private readonly SettingsService settings;
        private readonly RecentManager recentManager;

        public ConversationRepository(ServiceClient client, UserService userService, IEventAggregator aggregator,
            FileTransferService fileTransferService, SettingsService settings)
        {
            this.client = client;
            this.userService = userService;
            this.aggregator = aggregator;
            this.fileTransferService = fileTransferService;
            this.settings = settings;
            this.recentManager = new RecentManager(userService);
            this.ActiveConversations = new ObservableCollection<ExtendedConversation>();
        }

        /// <summary>
        /// A conversation pushed by the server (started by another user, or the user was invited)
        /// or met in a message, added to the held ones.
        /// </summary>
        public event Action<ExtendedConversation> ConversationStarted;

        /// <summary>
        /// Every message handled, the user's own included.
        /// </summary>
        public event Action<Message> MessageReceived;

        /// <summary>
        /// The number of conversations with unread messages, whenever an unread count changes.
        /// </summary>
        public event Action<int> UnreadedConversationCountChanged;

        /// <summary>
        /// Asked to notify the user of a message of another user; the flag says whether the user
        /// does not see the conversation. Returns the user's answer, or null when nothing was shown.
        /// </summary>
        public event Func<ExtendedConversation, bool, Task<INotificationConfirmation>> UserConfirmedNotification;

        /// <summary>
        /// Asked whether the main window is on the taskbar (not hidden in the tray).
        /// </summary>
        public event Func<bool> TaskbarIconVisible;

        public ObservableCollection<ExtendedConversation> ActiveConversations { get; private set; }

        public ObservableCollection<RecentContact> RecentInteractions
        {
            get { return this.recentManager.RecentContacts; }
        }

        public int UnreadedConversationCount
        {
            get { return this.ActiveConversations.Count(c => c.UnreadedMessages > 0); }
        }

        public void Initialize()
        {
            // Oldest first: a recent contact takes its last added conversation as the current one.
            var conversations = this.client.Call(c => c.GetLastConversations());
            foreach (var conversation in conversations.OrderBy(c => c.TimeStarted))
            {
                this.AddActiveConversation(new ExtendedConversation(conversation, this.userService));
            }

            this.aggregator.GetEvent<ConversationStartedEvent>().Subscribe(this.OnConversationStarted, ThreadOption.UIThread);
            this.aggregator.GetEvent<MsgRecievedEvent>().Subscribe(this.HandleMessage, ThreadOption.UIThread);
            this.aggregator.GetEvent<JoinedConversationEvent>().Subscribe(this.OnUserJoinedConversation, ThreadOption.UIThread);
            this.aggregator.GetEvent<LeftConversationEvent>().Subscribe(this.OnUserLeftConversation, ThreadOption.UIThread);
        }

        public void Dispose()
        {
            this.aggregator.GetEvent<ConversationStartedEvent>().Unsubscribe(this.OnConversationStarted);
            this.aggregator.GetEvent<MsgRecievedEvent>().Unsubscribe(this.HandleMessage);
            this.aggregator.GetEvent<JoinedConversationEvent>().Unsubscribe(this.OnUserJoinedConversation);
            this.aggregator.GetEvent<LeftConversationEvent>().Unsubscribe(this.OnUserLeftConversation);

            this.ActiveConversations.Clear();
            this.recentManager.Clear();
            this.UnreadedConversationCountChanged?.Invoke(0);
        }

        /// <summary>
        /// The held conversation with the id; null when there is none.
        /// </summary>
        public ExtendedConversation GetConversation(int conversationId)
        {
            return this.ActiveConversations.FirstOrDefault(c => c.ConversationId == conversationId);
        }

        /// <summary>
        /// The newest held conversation of exactly these users and the signed-in user.
        /// </summary>
        public ExtendedConversation GetByParticipants(IEnumerable<string> participantIds)
        {
            var ids = this.WithMe(participantIds);
            return this.ActiveConversations.LastOrDefault(c => c.HasSameParticipants(ids));
        }

        public void AddActiveConversation(ExtendedConversation conversation)
        {
            this.ActiveConversations.Add(conversation);
            this.recentManager.AddOrUpdate(conversation);

            if (conversation.UnreadedMessages > 0)
            {
                this.UnreadedConversationCountChanged?.Invoke(this.UnreadedConversationCount);
            }
        }

        /// <summary>
        /// The recent contact of these users and the signed-in user, added empty when there is none.
        /// </summary>
        public RecentContact AddRecentIfNotExists(IEnumerable<string> participantIds)
        {
            return this.recentManager.AddEmptyIfNotExists(this.WithMe(participantIds));
        }

        /// <summary>
        /// The recent contact of these users and the signed-in user; null when there is none.
        /// </summary>
        public RecentContact GetRecentContactByParticipants(IEnumerable<string> participantIds)
        {
            return this.recentManager.GetByParticipants(this.WithMe(participantIds));
        }

        /// <summary>
        /// Adds a message to its conversation: a pushed one, one of the user's own just sent, or
        /// one missed while disconnected. A conversation not held is read from the server, with its
        /// messages. A message of another user counts as unread while the user does not have the
        /// conversation open, and is notified.
        /// </summary>
        public void HandleMessage(ConversationMessage conversationMessage)
        {
            var message = this.Prepare(conversationMessage.Message);
            var conversation = this.GetConversation(conversationMessage.ConversationId)
                ?? this.LoadConversation(conversationMessage.ConversationId);
            if (conversation == null)
            {
                return;
            }

            var isSystemMessage = this.IsSystemMessage(message);

            // Messages the server did not keep have no id; a kept one already held is not added
            // again.
            if (message.MessageId == 0 || !conversation.Messages.Any(m => m.MessageId == message.MessageId))
            {
                conversation.AddMessage(message);
                if (!message.IsMine && !isSystemMessage && !conversation.IsVisibleForUser)
                {
                    this.UpdateUnreadedMessagesCount(conversation, conversation.UnreadedMessages + 1);
                }
            }

            if (message is ConversationEndedMessage)
            {
                conversation.End();
                this.GetRecent(conversation)?.ConversationActivityChanged();
            }
            else if (message is InvitationMessage invitation)
            {
                _ = this.UpdateParticipantsInConversation(conversation, invitation.InvitedUsersIds);
            }

            this.MessageReceived?.Invoke(message);

            if (!message.IsMine && !isSystemMessage)
            {
                this.NotifyUser(conversation);
            }
        }

        /// <summary>
        /// The conversation's messages from the server, kept as the held conversation's messages:
        /// only the first heldCount of them when it is given (the ones the conversation already
        /// counts), so the newer ones can then be handled as messages. A conversation the user
        /// just started has nothing more on the server: its held messages are returned.
        /// </summary>
        public async Task<List<Message>> GetMessages(int conversationId, bool justStartedByMe = false, int? heldCount = null)
        {
            var conversation = this.GetConversation(conversationId);
            if (justStartedByMe)
            {
                return conversation?.Messages.ToList() ?? new List<Message>();
            }

            var messages = (await this.client.CallAsync(c => c.GetMessagesForConversation(conversationId)))?.ConvertAll(this.Prepare);
            if (messages != null && conversation != null)
            {
                conversation.Messages = heldCount.HasValue ? messages.Take(heldCount.Value).ToList() : messages.ToList();
            }

            return messages;
        }

        /// <summary>
        /// Adds the users who are not yet among the conversation's participants, to it and to its
        /// recent contact.
        /// </summary>
        public async Task UpdateParticipantsInConversation(ExtendedConversation conversation, IEnumerable<string> participantIds)
        {
            // Read at once: the caller may pass a query over the conversation's participants.
            var ids = participantIds.Where(id => !conversation.Participants.Any(p => p.UserId == id)).Distinct().ToList();
            if (ids.Count == 0)
            {
                return;
            }

            // Users the client does not list are read from the server, so not on this thread.
            var users = await Task.Run(() => this.userService.GetUsersByIds(ids));
            conversation.AddParticipants(ids, users);

            var recent = this.GetRecent(conversation);
            if (recent != null)
            {
                var newContacts = users.Where(u => !recent.Contacts.Any(c => c.UserId == u.UserId)).ToList();
                if (newContacts.Count > 0)
                {
                    recent.AddParticipants(newContacts);
                }
            }
        }

        public void UpdateUnreadedMessagesCount(ExtendedConversation conversation, int count)
        {
            conversation.UnreadedMessages = count;
            this.UnreadedConversationCountChanged?.Invoke(this.UnreadedConversationCount);
        }

        /// <summary>
        /// Sets the signed-in user's unread count of a conversation read from the archive, from
        /// its readings.
        /// </summary>
        public ExtendedConversation UpdateStatuses(ExtendedConversation conversation)
        {
            conversation.UnreadedMessages = conversation.GetUnreadedMessageCount(this.userService.MyId);
            return conversation;
        }

        /// <summary>
        /// A page of the archive's conversations the filter keeps, newest first. The paging info
        /// holds the page asked for; the total is not counted.
        /// </summary>
        public Paged<List<ExtendedConversation>> GetConversations(ConversationFilter filter, int page = 1, int perPage = 10)
        {
            var conversations = this.client.RemoteRepository.GetConversations(filter, page, perPage).ToList()
                .ConvertAll(c => new ExtendedConversation(c, c.Messages?.OrderBy(m => m.MessageId).ToList()));
            return new Paged<List<ExtendedConversation>>(conversations, new PagingInfo { CurrentPage = page, ItemsPerPage = perPage });
        }

        /// <summary>
        /// A message the server makes (not written by a user), such as the end of a conversation.
        /// </summary>
        public bool IsSystemMessage(Message message)
        {
            return message is SystemMessage;
        }

        /// <summary>
        /// The conversation view shows the conversation, or stopped showing it.
        /// </summary>
        public void OnConversationVisibilityChanged(int conversationId, bool visible)
        {
            var conversation = this.GetConversation(conversationId);
            if (conversation != null)
            {
                conversation.IsSelected = visible;
            }
        }

        private void OnConversationStarted(Conversation started)
        {
            if (this.GetConversation(started.ConversationId) == null)
            {
                var conversation = new ExtendedConversation(started, this.userService);
                this.AddActiveConversation(conversation);
                this.ConversationStarted?.Invoke(conversation);
            }
        }

        /// <summary>
        /// The server reports every participant opening the conversation, the user himself too:
        /// then he sees it and has read it all.
        /// </summary>
        private void OnUserJoinedConversation(ConversationUser user)
        {
            var conversation = this.GetConversation(user.ConversationId);
            if (conversation == null)
            {
                return;
            }

            conversation.ParticipantJoined(user.UserId);
            if (user.UserId == this.userService.MyId)
            {
                conversation.IsVisibleForUser = true;
                conversation.UserHasBeenNotified = false;
                this.UpdateUnreadedMessagesCount(conversation, 0);
            }
        }

        private void OnUserLeftConversation(ConversationUser user)
        {
            var conversation = this.GetConversation(user.ConversationId);
            if (conversation == null)
            {
                return;
            }

            conversation.ParticipantLeft(user.UserId);
            if (user.UserId == this.userService.MyId)
            {
                conversation.IsVisibleForUser = false;
            }
        }

        private ExtendedConversation LoadConversation(int conversationId)
        {
            var found = this.client.Call(c => c.GetConversation(conversationId));
            if (found == null)
            {
                return null;
            }

            var conversation = new ExtendedConversation(found, this.userService);
            conversation.Messages = this.client.Call(c => c.GetMessagesForConversation(conversationId))?.ConvertAll(this.Prepare)
                ?? new List<Message>();
            this.AddActiveConversation(conversation);
            this.ConversationStarted?.Invoke(conversation);
            return conversation;
        }

        private Message Prepare(Message message)
        {
            message.IsMine = message.AuthorId == this.userService.MyId;
            if (message is DownloadTicket ticket)
            {
                var downloadPath = this.settings.Others.GetDownloadPath();
                return new DownloadFileMessage(new FileTransfer(this.fileTransferService.GetClient, downloadPath), ticket, downloadPath);
            }

            return message;
        }

        private async void NotifyUser(ExtendedConversation conversation)
        {
            var notify = this.UserConfirmedNotification;
            if (notify == null)
            {
                return;
            }

            try
            {
                // The window hidden in the tray hides the conversation too.
                var required = !conversation.IsVisibleForUser || !(this.TaskbarIconVisible?.Invoke() ?? true);
                if (await notify(conversation, required) != null)
                {
                    conversation.UserHasBeenNotified = true;
                }
            }
            catch (Exception ex)
            {
                LogTools.Logger.LogMessage("Message notification failed: " + ex.Message);
            }
        }

        private RecentContact GetRecent(ExtendedConversation conversation)
        {
            return this.RecentInteractions.FirstOrDefault(r => r.Conversations.Contains(conversation));
        }

        private List<string> WithMe(IEnumerable<string> participantIds)
        {
            return participantIds.Concat(new[] { this.userService.MyId }).Distinct().ToList();
        }
    }
}
