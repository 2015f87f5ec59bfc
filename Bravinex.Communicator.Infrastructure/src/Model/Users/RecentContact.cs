/*
 * Groups a list of users with the conversations held with them, and exposes sums and
 * last-conversation values for data binding. AddConversation subscribes to each conversation, so a
 * change in one conversation's unread count raises change notices for the group totals. IsActive,
 * LastInteraction and LastMsg are computed on each read, so callers raise their change notices
 * through ConversationActivityChanged or RefreshReadings.
 */
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Model.Users
{
    public class RecentContact : BindableBase
    {

        /// <summary>
        /// All contacts
        /// </summary>
        private List<ExtendedUser> _contacts;

        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Newest Id
        /// </summary>
        public static int newestId = 0;

        /// <summary>
        /// Default k'tor
        /// </summary>
        /// <param name="contacts">Initial contacts</param>
        public RecentContact(List<ExtendedUser> contacts)
        {
            // Goes through the setter so that the change notice is raised.
            this.Contacts = contacts;
            this.Conversations = new ObservableCollection<Conversations.ExtendedConversation>();
            // Ids come from a static counter shared by all instances: the first contact gets 0,
            // the next 1, and so on.
            Id = RecentContact.newestId;
            RecentContact.newestId++;
        }

        /// <summary>
        /// Add chat or conversation to the list
        /// </summary>
        /// <param name="conversation">Conversation</param>
        public void AddConversation(Conversations.ExtendedConversation conversation)
        {
            // Any added conversation, not only the last one, reports unread changes to this
            // contact.
            conversation.PropertyChanged += OnLastConversationUpdated;
            this.Conversations.Add(conversation);
            this.OnPropertyChanged(() => Conversations);
        }

        /// <summary>
        /// Called when last conversation is updated
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void OnLastConversationUpdated(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only unread count changes matter here. The computed totals have no backing field, so
            // their notices are raised by hand.
            if (e.PropertyName == nameof(ExtendedConversation.UnreadedMessages))
            {
                this.OnPropertyChanged(() => this.UnreadedMessages);
                this.OnPropertyChanged(() => this.HasUnreadedMessages);
            }
        }

        /// <summary>
        /// Raises the unread notices for count changes that arrive without a PropertyChanged from a
        /// conversation.
        /// </summary>
        public void RefreshReadings()
        {
            OnPropertyChanged(nameof(UnreadedMessages));
            OnPropertyChanged(nameof(HasUnreadedMessages));
        }

        public int UnreadedMessages
        {
            get
            {
                // Sum over an empty collection gives 0, so HasUnreadedMessages is then false.
                return this.Conversations.Sum((r) => r.UnreadedMessages);
            }
        }

        /// <summary>
        /// Has unreaded messages
        /// </summary>
        public bool HasUnreadedMessages
        {
            get
            {
                return this.UnreadedMessages > 0;
            }
        }


        /// <summary>
        /// Contacts
        /// </summary>
        public List<ExtendedUser> Contacts
        {
            get
            {
                return this._contacts;
            }

            set
            {
                // SetProperty raises a notice only when a different list reference is assigned.
                SetProperty(ref this._contacts, value, nameof(this.Contacts));
            }
        }

        public void AddParticipants(List<ExtendedUser> participants)
        {
            foreach (var p in participants)
            {
                // Contacts must be non-null. Users already in the list are added again, with no
                // duplicate check.
                this.Contacts.Add(p);
            }

            // The list is changed in place, so SetProperty would see the same reference and stay
            // silent. The notice is raised explicitly instead.
            this.RaisePropertyChanged(nameof(this.Contacts));
        }

        /// <summary>
        /// Chat
        /// </summary>
        public ObservableCollection<ExtendedConversation> Conversations
        {
            get;
            set;
        }

        public bool IsActive
        {
            get
            {
                // Last means last added, not newest by time. With no conversations the result is
                // false.
                return Conversations.LastOrDefault()?.IsActive ?? false;
            }
        }

        public DateTime LastInteraction
        {
            get
            {
                // Falls back in order: date of the last message, then LastInteractionTime, then
                // TimeStarted.
                var conv = this.Conversations.LastOrDefault();

                // With no conversations, the current local time is returned without conversion.
                return conv != null ?
                        TimeZone.CurrentTimeZone.ToLocalTime(conv.Messages?.LastOrDefault()?.Date ??
                            conv.LastInteractionTime ?? conv.TimeStarted ) : DateTime.Now;
 
            }
        }

        public string LastMsg
        {
            get
            {
                return Conversations.LastOrDefault()?.LastMessage;
            }
        }

      
        /// <summary>
        /// IsActive is computed, so whoever changes a conversation's activity calls this to refresh
        /// bindings.
        /// </summary>
        public void ConversationActivityChanged()
        {
            this.RaisePropertyChanged(nameof(this.IsActive));
        }

    }
}
