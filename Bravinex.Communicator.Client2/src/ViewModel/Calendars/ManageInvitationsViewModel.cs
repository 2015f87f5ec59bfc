/*
 * Drives the invitations dialog for the current user. One collection of appointment view models
 * feeds three FilterableLists: pending (Default status), accepted and rejected. Each filter reads
 * the status for userService.MyId from the appointment's model. ViewIndex chooses which list
 * CurrentAppointments exposes. Accept and Revoke send the new status for SelectedAppointment
 * through CalendarService and then refresh all three lists. DetailsCommand and CancelCommand end
 * the dialog through ResultReturned with true or false.
 */
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Service;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class ManageInvitationsViewModel : BindableBase, IResultWindow
    {
        private BravinexAppointmentViewModel selectedAppointment;
        private CalendarService service;
        private UserService userService;
        /// <summary>
        /// Starts at -1 so the constructor's ViewIndex = 0 counts as a change. If it started at 0,
        /// SetProperty would see no change and CurrentAppointments would stay null.
        /// </summary>
        private int viewIndex = -1;

        /// <summary>
        /// Leaves the services, commands and lists null; only the other constructor sets them up.
        /// </summary>
        public ManageInvitationsViewModel()
        {

        }

        public ManageInvitationsViewModel(IEnumerable<Appointment> appointments, IEventAggregator eventAggregator,
        CalendarService service, UserService userService)
        {
            this.service = service;
            this.userService = userService;

            // Accept is offered for pending or rejected invitations and Revoke for pending or
            // accepted ones, so a user can move an invitation between the two answers.
            AcceptCommand = new DelegateCommand(Accept, () =>
            {
                return SelectedAppointment != null && (IsAvailable(SelectedAppointment) || IsRevoked(SelectedAppointment));
            });

            RevokeCommand = new DelegateCommand(Revoke, () =>
            {
                return SelectedAppointment != null && (IsAvailable(SelectedAppointment) || IsAccepted(SelectedAppointment));
            });

            CancelCommand = new DelegateCommand(ExecuteCancel);

            DetailsCommand = new DelegateCommand<BravinexAppointmentViewModel>(ExecuteRequestedDetails);

            // Wraps each appointment model once; the three filtered lists share these same
            // instances.
            List<BravinexAppointmentViewModel> apps = appointments.ToList().ConvertAll((a) => new BravinexAppointmentViewModel(a, eventAggregator));

            this.appointments = new ObservableCollection<BravinexAppointmentViewModel>(apps);

            Appointments = new FilterableList<BravinexAppointmentViewModel>(this.appointments,
            nameof(BravinexAppointmentViewModel.StartDateShort), nameof(BravinexAppointmentViewModel.Start));

            AcceptedAppointments = new FilterableList<BravinexAppointmentViewModel>(this.appointments, 
            nameof(BravinexAppointmentViewModel.StartDateShort), nameof(BravinexAppointmentViewModel.Start));

            RejectedAppointments = new FilterableList<BravinexAppointmentViewModel>(this.appointments, 
            nameof(BravinexAppointmentViewModel.StartDateShort), nameof(BravinexAppointmentViewModel.Start));

            // An appointment whose status is none of Default, Accepted or Rejected appears in no
            // list.
            Appointments.SetFilter(app =>
            {
                return IsAvailable(app);
            });

            AcceptedAppointments.SetFilter(app =>
            {
                return IsAccepted(app);
            });

            RejectedAppointments.SetFilter(app =>
            {
                return IsRevoked(app);
            });

            ViewIndex = 0;
            UpdateFiltering();

            // Preselects the first pending invitation; if there is none, the selection is null and
            // both Accept and Revoke stay disabled.
            SelectedAppointment = this.appointments.FirstOrDefault(app =>
            {
                return IsAvailable(app);
            });
        }

        private bool IsAccepted(object app)
        {
            return HasInvitationStatus(app, InvitationStatus.Accepted);
        }

        private bool IsRevoked(object app)
        {
            return HasInvitationStatus(app, InvitationStatus.Rejected);
        }

        private bool IsAvailable(object app)
        {
            return HasInvitationStatus(app, InvitationStatus.Default);
        }

        /// <summary>
        /// Throws InvalidCastException for anything that is not a BravinexAppointmentViewModel; the
        /// status is looked up for the current user's id.
        /// </summary>
        private bool HasInvitationStatus(object app, InvitationStatus status)
        {
            return ((BravinexAppointmentViewModel)app).Model.GetInvitationStatus(userService.MyId) == status;
        }

        private void ExecuteRequestedDetails(BravinexAppointmentViewModel details)
        {
            // The chosen appointment is stored before ResultReturned fires with true, so the
            // receiver can read it from SelectedAppointment.
            SelectedAppointment = details;
            ResultReturned?.Invoke(this, true);
        }

        private void ExecuteCancel()
        {
            ResultReturned?.Invoke(this, false);
        }

        public DelegateCommand AcceptCommand { get; }

        public bool IsSelected
        {
            get
            {
                return SelectedAppointment != null;
            }
        }

        public DelegateCommand RevokeCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public DelegateCommand<BravinexAppointmentViewModel> DetailsCommand { get; }

        public BravinexAppointmentViewModel SelectedAppointment
        {
            get
            {
                return selectedAppointment;
            }
            set
            {
                // SetProperty returns true only on a real change, so command states and IsSelected
                // are re-evaluated only then.
                if (SetProperty(ref selectedAppointment, value))
                {
                    AcceptCommand.RaiseCanExecuteChanged();
                    RevokeCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        public DialogSession Session { get; internal set; }

        private ObservableCollection<BravinexAppointmentViewModel> appointments { get; }
        public FilterableList<BravinexAppointmentViewModel> Appointments { get; }

        public FilterableList<BravinexAppointmentViewModel> AcceptedAppointments { get; }

        public FilterableList<BravinexAppointmentViewModel> RejectedAppointments { get; }

        public FilterableList<BravinexAppointmentViewModel> CurrentAppointments { get; private set; }

        public event EventHandler<object> ResultReturned;

        /// <summary>
        /// 0 shows pending, 1 shows accepted, and any other value, negatives included, shows
        /// rejected. CurrentAppointments has no notifying setter of its own, so this setter raises
        /// the change.
        /// </summary>
        public int ViewIndex
        {
            get
            {
                return viewIndex;
            }
            set
            {
                if (SetProperty(ref viewIndex, value))
                {
                    if (value == 0)
                    {
                        CurrentAppointments = Appointments;
                    }
                    else if (value == 1)
                    {
                       CurrentAppointments = AcceptedAppointments;
                    }
                    else
                    {
                       CurrentAppointments = RejectedAppointments;
                    }

                    RaisePropertyChanged(nameof(CurrentAppointments));
                }
            }
        }

        public string WindowsTitle
        {
            get
            {
                // Looked up by key in the application resources; a resource that is not a string
                // makes the cast throw.
                return (string)Application.Current.Resources["AppointmentsInvitations"];
            }
        }

        public WindowStartupLocation StartupLocation
        {
            get
            {
                return WindowStartupLocation.CenterOwner;
            }
        }

        private void Accept()
        {
           UpdateSelectedStatus(InvitationStatus.Accepted);
           UpdateFiltering();
        }

        private void UpdateFiltering()
        {
            FilterAppointments();
        }

        private void Revoke()
        {
            UpdateSelectedStatus(InvitationStatus.Rejected);
            UpdateFiltering();
        }

        /// <summary>
        /// Relies on the command guards, which enable Accept and Revoke only while an appointment
        /// is selected.
        /// </summary>
        private void UpdateSelectedStatus(InvitationStatus status)
        {
            service.UpdateInvitationStatus(SelectedAppointment.Model.Id, status);
        }

        private void FilterAppointments()
        {   
            // All three lists are refreshed because a status change can move an appointment from
            // one list into another.
            Appointments.Refresh();
            AcceptedAppointments.Refresh();
            RejectedAppointments.Refresh();
        }
    }
}
