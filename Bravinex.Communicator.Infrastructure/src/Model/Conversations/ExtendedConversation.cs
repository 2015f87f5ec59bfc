using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Model.Conversations
{
    /// <summary>
    /// A conversation as the client holds it: the server's Conversation plus its author and
    /// participants as users, the unread count, typing and the view's state. Changes the views
    /// follow are raised through PropertyChanged under these names: Messages (one message added,
    /// the last one), Participants, ActiveParticipantsId, UnreadedMessages, LastMessage, IsTyping,
    /// IsActive.
    /// </summary>
    public class ExtendedConversation : Conversation, INotifyPropertyChanged
    {
        /// <summary>
        /// Seconds after the last typing report at which the other side counts as not typing.
        /// </summary>
        private const int TypingTimeoutSeconds = 5;

        private int unreadedMessages;
        private bool isTyping;
        private TypingReciever userTyping;

        /// <summary>
        /// Takes over the conversation's data. With a user service the author, the participants and
        /// the signed-in user's unread count are filled in; without one (a placeholder) they stay
        /// null and 0.
        /// </summary>
        public ExtendedConversation(Conversation conversation, UserService userService)
        {
            this.ConversationId = conversation.ConversationId;
            this.AuthorId = conversation.AuthorId;
            this.TimeStarted = conversation.TimeStarted;
            this.LastInteractionTime = conversation.LastInteractionTime;
            this.LastMessage = conversation.LastMessage;
            this.MessagesCount = conversation.MessagesCount;
            this.Status = conversation.Status;
            this.ParticipantsIds = conversation.ParticipantsIds;
            this.Readings = conversation.Readings;
            this.Messages = conversation.Messages;
            this.ActiveParticipantsId = new List<string>();

            if (userService != null)
            {
                this.Author = userService.GetUser(this.AuthorId);
                this.Participants = new List<User>(userService.GetUsersByIds(this.ParticipantsIds));
                this.unreadedMessages = this.GetUnreadedMessageCount(userService.MyId);
            }
        }

        /// <summary>
        /// A conversation read from the archive (the remote repository), with the given messages.
        /// Participants stay null: views then go by Recipients.
        /// </summary>
        public ExtendedConversation(EFConversation conversation, IEnumerable<EFMessage> messages)
            : base(conversation, messages)
        {
            this.ActiveParticipantsId = new List<string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public User Author { get; set; }

        /// <summary>
        /// The participants (the author among them) the user service knows; null when the
        /// conversation was built without it.
        /// </summary>
        public List<User> Participants { get; private set; }

        /// <summary>
        /// The ids of all participants, the signed-in user and the author among them.
        /// </summary>
        public List<string> Recipients
        {
            get { return this.ParticipantsIds; }
        }

        /// <summary>
        /// Participants who have the conversation open now, as the server reports their joining
        /// and leaving.
        /// </summary>
        public List<string> ActiveParticipantsId { get; private set; }

        public bool IsActive
        {
            get { return this.Status == ConversationStatus.Active; }
        }

        public int UnreadedMessages
        {
            get
            {
                return this.unreadedMessages;
            }

            set
            {
                if (this.unreadedMessages != value)
                {
                    this.unreadedMessages = value;
                    this.RaisePropertyChanged(nameof(this.UnreadedMessages));
                }
            }
        }

        /// <summary>
        /// Whether another participant is typing; UserTyping sets it.
        /// </summary>
        public bool IsTyping
        {
            get
            {
                return this.isTyping;
            }

            private set
            {
                if (this.isTyping != value)
                {
                    this.isTyping = value;
                    this.RaisePropertyChanged(nameof(this.IsTyping));
                }
            }
        }

        /// <summary>
        /// Takes the typing reports of the other participants; made at first use.
        /// </summary>
        public TypingReciever UserTyping
        {
            get
            {
                if (this.userTyping == null)
                {
                    this.userTyping = new TypingReciever(TypingTimeoutSeconds, active => this.IsTyping = active);
                }

                return this.userTyping;
            }
        }

        /// <summary>
        /// The text typed but not sent when the view left the conversation.
        /// </summary>
        public string CurrentMessage { get; set; }

        /// <summary>
        /// Started from this client, so the server holds no messages the client does not have.
        /// </summary>
        public bool JustStaredByMe { get; set; }

        /// <summary>
        /// Shown in the conversation view.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// The signed-in user has it open in front of him (the server reports him joined).
        /// </summary>
        public bool IsVisibleForUser { get; set; }

        /// <summary>
        /// A notification of its new messages has been shown since the user last had it open.
        /// </summary>
        public bool UserHasBeenNotified { get; set; }

        public string ShortDate
        {
            get { return this.LocalTimeStarted.ToShortDateString(); }
        }

        public string Time
        {
            get { return this.LocalTimeStarted.ToString("HH:mm:ss"); }
        }

        public string TimeShort
        {
            get { return this.LocalTimeStarted.ToShortDateString() + " " + this.LocalTimeStarted.ToString("HH:mm"); }
        }

        private DateTime LocalTimeStarted
        {
            get { return TimeZone.CurrentTimeZone.ToLocalTime(this.TimeStarted); }
        }

        /// <summary>
        /// Messages the user has not read by the readings: 0 when he has no reading (the server
        /// drops it once an ended conversation is read).
        /// </summary>
        public int GetUnreadedMessageCount(string userId)
        {
            var reading = this.Readings.FirstOrDefault(r => r.UserId == userId);
            return reading == null ? 0 : Math.Max(0, this.MessagesCount - reading.ReadedMessages);
        }

        /// <summary>
        /// Ended or archived: no more messages can be sent in it.
        /// </summary>
        public bool HasEnded()
        {
            return this.Status == ConversationStatus.Ended || this.Status == ConversationStatus.Archivized;
        }

        public bool HasParticipant(string userId)
        {
            return this.ParticipantsIds.Contains(userId);
        }

        /// <summary>
        /// The participants are exactly these users, in any order.
        /// </summary>
        public bool HasSameParticipants(IEnumerable<string> userIds)
        {
            return new HashSet<string>(this.ParticipantsIds).SetEquals(userIds);
        }

        /// <summary>
        /// Appends a message. System messages are not kept by the server, so they do not count in
        /// MessagesCount.
        /// </summary>
        public void AddMessage(Message message)
        {
            this.Messages.Add(message);
            if (!(message is SystemMessage))
            {
                this.MessagesCount++;
            }

            this.LastMessage = message.Text;
            this.LastInteractionTime = message.Date;
            this.RaisePropertyChanged(nameof(this.Messages));
            this.RaisePropertyChanged(nameof(this.LastMessage));
        }

        /// <summary>
        /// Adds the ids and the users not there yet.
        /// </summary>
        public void AddParticipants(IEnumerable<string> userIds, IEnumerable<User> users)
        {
            foreach (var id in userIds.Where(id => !this.ParticipantsIds.Contains(id)))
            {
                this.ParticipantsIds.Add(id);
            }

            foreach (var user in users.Where(u => !this.Participants.Any(p => p.UserId == u.UserId)))
            {
                this.Participants.Add(user);
            }

            this.RaisePropertyChanged(nameof(this.Participants));
        }

        /// <summary>
        /// The server marks everything read for a user who opens the conversation.
        /// </summary>
        public void ParticipantJoined(string userId)
        {
            if (!this.ActiveParticipantsId.Contains(userId))
            {
                this.ActiveParticipantsId.Add(userId);
            }

            this.MarkReaded(userId);
            this.RaisePropertyChanged(nameof(this.ActiveParticipantsId));
        }

        /// <summary>
        /// The server marks everything read for a user who leaves the conversation open.
        /// </summary>
        public void ParticipantLeft(string userId)
        {
            if (this.ActiveParticipantsId.Remove(userId))
            {
                this.MarkReaded(userId);
            }

            this.RaisePropertyChanged(nameof(this.ActiveParticipantsId));
        }

        public void End()
        {
            this.Status = ConversationStatus.Ended;
            this.RaisePropertyChanged(nameof(this.IsActive));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void MarkReaded(string userId)
        {
            var reading = this.Readings.FirstOrDefault(r => r.UserId == userId);
            if (reading == null)
            {
                reading = new Receiving { UserId = userId };
                this.Readings.Add(reading);
            }

            reading.ReadedMessages = this.MessagesCount;
            reading.ReceivedMessages = this.MessagesCount;
        }
    }
}
