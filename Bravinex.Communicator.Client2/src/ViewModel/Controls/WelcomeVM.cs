/*
 * Backs the welcome page: it shows the signed-in user, the number of unread conversations and of
 * pending calendar invitations, and offers shortcuts to the recents list and the calendar in
 * SubRegion. The unread count is read live from ConversationRepository, so its change
 * notifications are raised by hand: in the constructor, in OnNavigatedTo and from the repository's
 * change event. CalendarWatcher pushes in the invitation count, which drives
 * HasAppointmentsInvitations.
 */
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System.Threading.Tasks;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Controls
{
    public class WelcomeVM : BindableBase, INavigationAware
    {

        private bool hasAppointmentsInvitations;
        private bool hasUnreadedMessagess;
        private int invitationsCount;
        private UserVM myself;
        private RegionManager regions;
        private ConversationRepository repo;

        public bool HasAppointmentsInvitations
        {
            get { return hasAppointmentsInvitations; }
            set { SetProperty(ref hasAppointmentsInvitations, value); }
        }
        public bool HasUnreadedMessagess
        {
            get { return hasUnreadedMessagess; }
            set { SetProperty(ref hasUnreadedMessagess, value); }
        }
        public int InvitationsCount
        {
            get { return invitationsCount; }
            set
            {
                // The flag follows the count only on real changes; for a first count of 0 it keeps
                // its default false, which already matches.
                if (SetProperty(ref invitationsCount, value))
                    HasAppointmentsInvitations = value > 0;
            }
        }
        public UserVM Myself
        {
            get { return myself; }
            set { SetProperty(ref myself, value); }
        }

        public DelegateCommand NavigateCalendarCommand { get; }
        public DelegateCommand NavigateRecentsCommand { get; set; }

        /// <summary>
        /// Not stored here, so bindings see a new value only after a manual change notification.
        /// </summary>
        public int UnreadedConversationCount => repo.UnreadedConversationCount;

        public WelcomeVM(UserService service, ConversationRepository repo, RegionManager regions, CalendarWatcher calendarWatcher)
        {
            this.repo = repo;
            this.regions = regions;
            Myself = new UserVM(service.GetMyself(), service, null);
            NavigateRecentsCommand = new DelegateCommand(NavigateRecents);
            NavigateCalendarCommand = new DelegateCommand(NavigateCalendar);

            // The event's value is ignored and the repository is read again. The work runs through
            // the dispatcher, and nothing runs once Application.Current is null.
            repo.UnreadedConversationCountChanged += (int a) =>
            {
                Application.Current?.Dispatcher.Invoke(() => 
                {
                    // A TaskCanceledException raised inside the dispatched action is ignored.
                    try
                    {
                        OnPropertyChanged(nameof(UnreadedConversationCount));
                        HasUnreadedMessagess = UnreadedConversationCount > 0;
                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    { }
                });
            };

            calendarWatcher.InvitationCountChanged += CalendarWatcher_InvitationCountChanged;
            InvitationsCount = calendarWatcher.InvitationCount;
            HasUnreadedMessagess = UnreadedConversationCount > 0;
            RaisePropertyChanged(nameof(UnreadedConversationCount));
            RaisePropertyChanged(nameof(HasUnreadedMessagess));
        }

        private void CalendarWatcher_InvitationCountChanged(object sender, int e)
        {
            InvitationsCount = e;            
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this instance for each navigation to the page, and
            // OnNavigatedTo refreshes it.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            HasUnreadedMessagess = UnreadedConversationCount > 0;
            RaisePropertyChanged(nameof(UnreadedConversationCount));
            RaisePropertyChanged(nameof(HasUnreadedMessagess));
        }

        void NavigateCalendar()
        {
            regions.Regions["SubRegion"].RequestNavigate("CalendarListPage");
        }

        void NavigateRecents()
        {
            regions.Regions["SubRegion"].RequestNavigate("RecentsListView");
        }
    }
}
