/*
 * Wraps an ExtendedConversation model for binding, mirrors its fields as properties and keeps a
 * MessageListVM in step with it. When the constructor gets a UserService, it resolves participants
 * and subscribes weakly to the model's PropertyChanged. OnModelSelfUpdated then sends each model
 * change to one of these steps: appending the newest message, recomputing read and received
 * statuses, rebuilding participants, or re-raising a property name. UpdateReadings is the step
 * that participant and message changes both end in. It does nothing unless MessageList is set and
 * the conversation is active. Dispose removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Messages;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class ConversationVM : BindableBase, Common.Tools.ISelectable, IDisposable
    {
        private ExtendedConversation model;
        private MessageListVM messageList;
        private UserVM firstRecipient;
        private ParticipantVM participant;
        private UserVM firstRecipientWuthoutMe;
        private bool isSelected;
        private UserService service;

        public MessageListVM MessageList
        {
            get { return this.messageList; }
            set { SetProperty(ref this.messageList, value); }
        }

        public bool IsVisibleForUser
        {
            get { return this.model?.IsVisibleForUser ?? false; }
            set
            {
                if (this.model != null)
                    this.model.IsVisibleForUser = value;
            }
        }

        public bool UserHasBeenNotified
        {
            get { return this.model?.UserHasBeenNotified ?? false; }
            set
            {
                if (this.model != null)
                    this.model.UserHasBeenNotified = value;
            }
        }

        public string CurrentMessage
        {
            get { return this.model.CurrentMessage; }
            set { this.model.CurrentMessage = value; }
        }

        public bool IsTyping
        {
            get { return this.model.IsTyping; }
        }

        public DelegateCommand SaveToClipboardCommand { get; set; }

        /// <summary>
        /// Without a service, only the command is set up: no participants, no message list and no
        /// model subscription. The passed messageList is kept only when populate is true. Otherwise
        /// MessageList stays null, and UpdateReadings, Populate and the AddMessage methods do
        /// nothing.
        /// </summary>
        public ConversationVM(ExtendedConversation model, UserService service, bool populate = false,
            MessageListVM messageList = null)
        {
            this.model = model;
            this.service = service;

            this.SaveToClipboardCommand = new DelegateCommand(
                SaveToClipboard);

            if (service != null)
            {
                UpdateParticipants();

                if (populate)
                    this.MessageList = messageList;

                // Removing before adding keeps the handler from being registered twice on the same
                // model. WeakEventManager lets the model hold the handler without keeping this
                // view model alive.
                WeakEventManager<ExtendedConversation, System.ComponentModel.PropertyChangedEventArgs>.
                    RemoveHandler(this.model, "PropertyChanged", this.OnModelSelfUpdated);
                WeakEventManager<ExtendedConversation, System.ComponentModel.PropertyChangedEventArgs>.
                    AddHandler(this.model, "PropertyChanged", this.OnModelSelfUpdated);
            }
        }

        private void SaveToClipboard()
        {
            // Each message becomes one line of the form "[TimeShort DisplayName]: Text", with the
            // author's display name looked up through the service; a null Messages list gives
            // empty text.
            var result = this.model.Messages?.Select(m =>
                "[" + m.TimeShort + " " + this.service.GetUser(m.AuthorId)?.DisplayName + "]: " + m.Text) ?? Enumerable.Empty<string>();
            var text = string.Join(Environment.NewLine, result);

            Clipboard.SetText(text);
        }

        private void UpdateParticipants()
        {
            // Ids of everyone except the current user come from Participants, falling back to
            // Recipients when Participants is null.
            var ids = this.model.Participants
                ?.Where(u => u.UserId != this.service.MyId)
                .Select(c => c.UserId) ??
                      this.model.Recipients.Where(u => u != this.service.MyId);

            var participants_ = this.service.GetUsersByIds(ids);
            // The first id is taken from the unfiltered Recipients list, so FirstRecipient can be
            // the current user, unlike FirstRecipientWuthoutMe.
            var firstId = model.Recipients.FirstOrDefault();

            RecipientsWithoutMe = new ObservableCollection<UserVM>(
                participants_?.ToList().ConvertAll(UserFactory.Instance.Create));

            FirstRecipientWuthoutMe = RecipientsWithoutMe?.FirstOrDefault();

            if (firstId != null)
                FirstRecipient = UserFactory.Instance.Create(this.service.GetUser(firstId));

            Participant = ParticipantFactory.Instance.Create(participants_.ToList());

            // RecipientsWithoutMe is an auto-property that raises no notification of its own, so
            // its change is raised here by name.
            RaisePropertyChanged("RecipientsWithoutMe");

            UpdateReadings();
        }

        /// <summary>
        /// Counts how many of the given receivings have a ReadedMessages or ReceivedMessages value
        /// above the message Id. Read takes precedence over received, and the "all" statuses need
        /// every receiving to qualify. For example, with two receivings read up to 5 and 3 and a
        /// message Id of 4, readCount is 1 of 2, which gives ReadedBySome. If no receiving
        /// qualifies, the message keeps its current status.
        /// </summary>
        private MessageStatus GetStatus(MessageVM message, IEnumerable<Receiving> receivings)
        {
            var status = message.Status;
            var participantsCount = receivings.Count();
            var receivedCount = 0;
            var readCount = 0;

            readCount = receivings.Count(r => message.Id < r.ReadedMessages);
            receivedCount = receivings.Count(r => message.Id < r.ReceivedMessages);

            if (readCount > 0)
            {
                if (readCount == participantsCount)
                    status = MessageStatus.ReadedByAll;
                else
                    status = MessageStatus.ReadedBySome;
            }
            else if (receivedCount > 0)
            {
                if (receivedCount == participantsCount)
                    status = MessageStatus.ReceivedByAll;
                else
                    status = MessageStatus.ReceivedBySome;
            }

            return status;
        }

        private void UpdateReadings()
        {
            // Nothing is updated until a message list exists and the conversation is active.
            if (this.MessageList == null || !this.model.IsActive)
                return;

            // When the recipient and reading counts differ, each other recipient that has no
            // Receiving gets one. Its read and received counters are set to the number of messages
            // currently listed.
            if (this.model.Recipients.Count - 1 != this.model.Readings.Count - 1)
            {
                foreach (var participantId in model.Recipients.Where(r => r != this.service.MyId))
                {
                    if (!this.model.Readings.Any(r => r.UserId == participantId))
                    {
                        this.model.Readings.Add(new Receiving
                        {
                            UserId = participantId,
                            ReadedMessages = this.MessageList.Messages.Count,
                            ReceivedMessages = this.MessageList.Messages.Count
                        });
                    }
                }
            }

            // Only the trailing items are recomputed, as many as the model holds messages, walking
            // back from the newest. With 10 listed items and 3 model messages, indexes 9, 8 and 7
            // are visited; indexes below zero are skipped.
            var endIndex = this.MessageList.Messages.Count - 1;
            for (int i = endIndex; i > endIndex - this.model.Messages.Count; i--)
            {
                if (i < 0
                    || i >= this.MessageList.Messages.Count)
                    continue;

                // System messages get no delivery status.
                if (this.MessageList.Messages[i] is SystemMessageVM)
                {
                    continue;
                }

                var status =
                    GetStatus(this.MessageList.Messages[i],
                        this.model.Readings.Where(u => u.UserId != this.service.MyId));
                this.MessageList.Messages[i].Status = status;
            }
        }

        /// <summary>
        /// Returns null both when the list has not been built yet and when no recipient has the id.
        /// </summary>
        private UserVM GetRecipient(string id)
        {
            if (RecipientsWithoutMe == null) return null;
            return RecipientsWithoutMe.FirstOrDefault(r => r.Id == id);
        }

        /// <summary>
        /// Replaces the list's content with the given messages, then refreshes their statuses.
        /// </summary>
        public void Populate(List<Message> messages)
        {
            MessageList?.Initialize(messages);

            UpdateReadings();
        }

        public void AddMessage(MessageVM message)
        {
            MessageList?.AddMessage(message);
        }

        /// <summary>
        /// Unlike the MessageVM overload, this one also stamps the model's LastInteractionTime with
        /// the current local time.
        /// </summary>
        public void AddMessage(Common.DTO.Message message)
        {
            MessageList?.AddMessage(message);
            this.model.LastInteractionTime = DateTime.Now;
        }

        public void AddMessages(List<Message> messages)
        {
            MessageList?.AddMessages(messages);
        }

        /// <summary>
        /// Appends only the model's last message, so each "Messages" notification is treated as one
        /// new message at the end; statuses are then refreshed.
        /// </summary>
        private void AddLastMessage()
        {
            AddMessage(model.Messages.LastOrDefault());
            UpdateReadings();
        }

        /// <summary>
        /// Property names not listed here are ignored. "Readings" and "ActiveParticipantsId" both
        /// end in a status refresh, while "UnreadedMessages" and "LastMessage" also re-raise the
        /// names computed from them.
        /// </summary>
        private void OnModelSelfUpdated(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Messages":
                    AddLastMessage();
                    break;
                case "Readings":
                    UpdateReadings();
                    break;
                case "Participants":
                    UpdateParticipants();
                    break;
                case "IsTyping":
                    RaisePropertyChanged("IsTyping");
                    break;
                case "UnreadedMessages":
                    RaisePropertyChanged("UnreadedMessages");
                    RaisePropertyChanged("HasUnreadedMessages");
                    break;
                case "LastMessage":
                    RaisePropertyChanged("LastMessage");
                    RaisePropertyChanged("LastInteractionTime");
                    break;
                case "ActiveParticipantsId":
                    UpdateReadings();
                    break;
            }
        }

        //Properties
        public int Id => model.ConversationId;

        public string ShortDate => model.ShortDate;

        public string Time => model.Time;

        public string TimeShort => model.TimeShort;

        public int UnreadedMessages => model.UnreadedMessages;

        public bool HasUnreadedMessages => (UnreadedMessages > 0);

        public DateTime TimeStarted => model.TimeStarted;

        public bool IsActive => model.IsActive;

        public bool IsNotActive => !model.IsActive;

        public ObservableCollection<UserVM> RecipientsWithoutMe { get; set; }

        public IEnumerable<User> Participants => this.model.Participants;

        public UserVM FirstRecipient
        {
            get { return firstRecipient; }
            set { SetProperty(ref firstRecipient, value); }
        }

        public ParticipantVM Participant
        {
            get { return participant; }
            set { SetProperty(ref participant, value); }
        }

        public UserVM FirstRecipientWuthoutMe
        {
            get { return this.firstRecipientWuthoutMe; }
            set { SetProperty(ref firstRecipientWuthoutMe, value); }
        }

        /// <summary>
        /// Counts the unfiltered Recipients list, so more than two entries makes it a group.
        /// </summary>
        public bool IsGroupConversation => this.model.Recipients.Count > 2;

        /// <summary>
        /// The setter raises only "UnreadedMessagess". "UnreadedMessages" and "HasUnreadedMessages"
        /// are raised only when the model reports its own change to OnModelSelfUpdated.
        /// </summary>
        public int UnreadedMessagess
        {
            get { return this.model.UnreadedMessages; }
            set
            {
                this.model.UnreadedMessages = value;
                RaisePropertyChanged("UnreadedMessagess");
            }
        }

        public ExtendedConversation GetModel()
        {
            return this.model;
        }

        /// <summary>
        /// Detaches the subscription made by the constructor; the model itself is left as it is.
        /// </summary>
        public void Dispose()
        {
            WeakEventManager<ExtendedConversation, System.ComponentModel.PropertyChangedEventArgs>.
                RemoveHandler(this.model, "PropertyChanged", this.OnModelSelfUpdated);
        }

        public string LastMessage
        {
            // Shows at most the first 40 characters; a null model value yields a single space.
            get { return new string(this.model.LastMessage?.Take(40).ToArray() ?? new[] {' '}); }
            set
            {
                this.model.LastMessage = value;
                RaisePropertyChanged("LastMessage");
            }
        }

        /// <summary>
        /// Falls back from the last message's date to the stored interaction time, then to the
        /// conversation's start time.
        /// </summary>
        public DateTime LastInteractionTime => this.model.Messages?.LastOrDefault()?.Date ??
                                               this.model.LastInteractionTime ?? this.model.TimeStarted;

        //Selectable
        public bool IsSelected
        {
            // Changes are not announced to bindings, unlike the other settable properties.
            get { return this.isSelected; }
            set { this.isSelected = value; }
        }
    }
}
