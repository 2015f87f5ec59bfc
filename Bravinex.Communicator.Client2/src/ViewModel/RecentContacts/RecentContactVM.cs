/*
 * Row view model for a recent contact. It builds its participant from the contacts other than the
 * current user, wraps the most recent conversation in a ConversationVM, and formats the last
 * interaction time. The constructor registers a weak PropertyChanged handler on the RecentContact
 * model, so a model change rebuilds the last conversation and re-raises derived properties,
 * without the model keeping this view model alive.
 */
using System;
using System.Linq;
using Prism.Mvvm;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Client2.Factories;
using Prism.Commands;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.ViewModel.Conversations;

namespace Bravinex.Communicator.Client2.ViewModel.RecentContacts
{
    public class RecentContactVM : BindableBase, ISelectable
    {
        private bool isSelected;
        private ConversationVM lastConversation;
        private UserService service;


        public int Id
        {
            get { return Recent.Id; }
        }

        public RecentContact Recent { get; set; }

        public ParticipantVM Participant { get; set; }

        /// <summary>
        /// Sorts rows under one of two fixed labels: the first when the last conversation is
        /// active, the second when it is inactive or missing.
        /// </summary>
        public string GroupName
        {
            get
            {
                if (LastConversation?.IsActive ?? false)
                {
                    return "Aktywne";

                }
                return "Nieaktywne";
            }
        }

        public ConversationVM LastConversation
        {
            get { return lastConversation; }
            set { lastConversation = value; }
        }

        public string BottomText
        {
            // Shows the last message text, falling back to the participant's display name when
            // there is none.
            get { return Recent.LastMsg ?? Participant.DisplayName; }
        }

        public DateTime LastStarted
        {
            get { return Recent.LastInteraction; }
        }

        public string LastStartedShort
        {
            get
            {
                // Times are bucketed relative to now. A difference under 30 seconds gives the Now
                // resource, and a future time also counts because its difference is negative. The
                // same calendar day gives HH:mm, such as 14:05. One or two days back give the
                // short yesterday or day-before resources. Anything older gives day and
                // abbreviated month, such as 3 Mar.
                DateTime messageTime = LastStarted;

                TimeSpan diff = DateTime.Now - messageTime;

                if (diff < new TimeSpan(0, 0, 30))
                {
                    return (string)System.Windows.Application.Current.Resources["Now"];
                }

                if (DateTime.Today.Date == messageTime.Date)
                {
                    return messageTime.ToString("HH:mm");
                }

                if (DateTime.Now.AddDays(-1).Date == messageTime.Date)
                {
                    return (string)System.Windows.Application.Current.Resources["Yesterday_short"];
                }

                if (DateTime.Now.AddDays(-2).Date == messageTime.Date)
                {
                    return (string)System.Windows.Application.Current.Resources["BeforeYesterday_short"];
                }

                return messageTime.ToString("d MMM");
            }
        }

        public string LastStartedTimeShort
        {
            get
            {
                return LastStarted.ToShortTimeString();
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value); }
        }


        public DelegateCommand SaveToClipboardCommand { get; private set; }


        public RecentContactVM(RecentContact recent, UserService service)
        {
            this.service = service;
            Recent = recent;

            // Filters out the current user by id so the participant stands only for the other
            // people.
            Participant = ParticipantFactory.Instance.Create(recent.Contacts.Where(c => c.UserId != service.MyId).ToList());
            SaveToClipboardCommand = new DelegateCommand(SaveToClipboard);


            // LastConversation stays null when there are no conversations, which GroupName treats
            // as inactive.
            if (Recent.Conversations.Any())
            {
                LastConversation = new ConversationVM(Recent.Conversations.LastOrDefault(), service, false);
            }

            System.Windows.WeakEventManager<RecentContact, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(Recent, "PropertyChanged", OnModelSelfUpdated);
        }


        private void SaveToClipboard()
        {
            var lines = "";

            foreach (var conv in Recent.Conversations)
            {
                // Each message becomes "[time author]: text", and each conversation ends with a
                // blank line. An author that does not resolve to a User gets an empty name, and a
                // conversation with null Messages adds only the separator.
                var output = conv.Messages?.Select(m => $"[{m.TimeShort} {(service.GetUser(m.AuthorId) as Common.DTO.User)?.DisplayName}]: {m.Text}") ?? Enumerable.Empty<string>();
                lines+= string.Join(Environment.NewLine, output) + Environment.NewLine + Environment.NewLine;
            }
            System.Windows.Clipboard.SetText(lines);
        }


        private void OnModelSelfUpdated(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Rebuilt on every model change whatever property changed, while the participant is
            // rebuilt only when Contacts changes.
            LastConversation = new ConversationVM(Recent.Conversations.LastOrDefault(), service, false);
            // The LastConversation setter raises nothing, so the notification is sent here.
            RaisePropertyChanged(nameof(LastConversation));
            RaisePropertyChanged(nameof(GroupName));
            RaisePropertyChanged(nameof(LastStartedShort));
            if (e.PropertyName == nameof(Recent.Contacts))
            {
                Participant = ParticipantFactory.Instance.Create(Recent.Contacts.Where(c => c.UserId != service.MyId).ToList());

                RaisePropertyChanged(nameof(Participant));
            }
        }
    }

}
