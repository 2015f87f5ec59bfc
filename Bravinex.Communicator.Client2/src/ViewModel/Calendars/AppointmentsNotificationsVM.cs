using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// The counts shown on the calendar list: invitations not answered yet and upcoming
    /// appointments.
    /// </summary>
    public class AppointmentsNotificationsVM : BindableBase
    {
        private int invitationsCount;
        private int upcomingCount;

        public int InvitationsCount
        {
            get => invitationsCount;
            set
            {
                if (SetProperty(ref invitationsCount, value))
                {
                    RaisePropertyChanged(nameof(HasInvitations));
                }
            }
        }

        public int UpcomingCount
        {
            get => upcomingCount;
            set
            {
                if (SetProperty(ref upcomingCount, value))
                {
                    RaisePropertyChanged(nameof(HasUpcoming));
                }
            }
        }

        public bool HasInvitations => InvitationsCount > 0;

        public bool HasUpcoming => UpcomingCount > 0;
    }
}
