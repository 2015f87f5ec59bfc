/*
 * Backs the calendar side panel: it loads the calendars, filters and sorts them for display, and
 * opens appointment and calendar dialogs in response to commands and aggregator events. The
 * parameterless constructor fills the list with two fixed entries and no services. The injected
 * constructor wires the commands, event subscriptions and watcher counters, but the calendar list
 * itself is built only in OnNavigatedTo. Appointment create, edit, details and invitation flows
 * share one ResultWindow, so only one of those dialogs can be shown at a time; details and edit
 * call each other in a loop until the user stops asking for edits.
 */
using Bravinex.Communicator.Client2.Tools;
using Bravinex.Communicator.Client2.ViewModel.Calendars;
using Bravinex.Communicator.Client2.ViewModel.Controls;
using Bravinex.Communicator.Client2.Views.Calendars;
using Bravinex.Communicator.Client2.Views.Controls;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.Tools;
using static Bravinex.Communicator.Infrastructure.Events.CalendarEvents;
using static Bravinex.Communicator.Infrastructure.Events.MenuEvents;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class CalendarListViewModel : BindableBase, INavigationAware
    {
        IEventAggregator eventAggregator;
        bool isDialogOpened;
        IRegionManager regionManager;
        /// <summary>
        /// Shared by every appointment and invitation dialog; its IsOpened flag makes the open
        /// helpers return false instead of stacking a second dialog.
        /// </summary>
        ResultWindow dataWindow = new ResultWindow();

        string searchText;
        CalendarViewModel selectedCalendar;
        CalendarService service;
        UserService userService;

        /// <summary>
        /// No services, aggregator or commands are set here, so this instance can show its two
        /// entries but cannot navigate, filter by permission or open dialogs.
        /// </summary>
        public CalendarListViewModel()
        {
            var unfilteredListOfCalendarDTO = new List<CalendarDTO>
            {
                new CalendarDTO
                {
                    Name = "Jan Kowalski",
                },
                new CalendarDTO
                {
                    Name = "Adam Nowak",
                },
            };
            var calendars = unfilteredListOfCalendarDTO.ConvertAll(c => new Infrastructure.Model.Calendars.Calendar(c, null));
            var list = calendars.ConvertAll(c => new CalendarViewModel(c, null));
            Calendars = new ObservableCollection<CalendarViewModel>(list);
            Filterable = new Infrastructure.Model.Controls.FilterableList<CalendarViewModel>(Calendars, nameof(CalendarViewModel.IsMine));
        }

        /// <summary>
        /// Calendars and Filterable stay null until OnNavigatedTo runs, so SearchText must not
        /// change before then, because its setter calls Filterable.Refresh.
        /// </summary>
        public CalendarListViewModel(
            IRegionManager regionManager,
            CalendarService service,
            CalendarWatcher watcher,
            UserService userService,
            IEventAggregator eventAggregator)
        {
            this.service = service;
            this.userService = userService;
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            Notifications = new AppointmentsNotificationsVM();
            CreateAppointmentCommand = new DelegateCommand(CreateAppointment);
            ManageInvitationsCommand = new DelegateCommand(ManageInvitations);
            ResetCommand = new DelegateCommand(() =>
            {
                SearchText = "";
            });
            ManageIncomingAppointmentsCommand = new DelegateCommand(ManageIncomingAppointments);

            // Menu notifications
            eventAggregator.GetEvent<UserRequestedEditEvent>().Subscribe(async a => await UserRequestedAppointmentEdit(a));
            eventAggregator.GetEvent<UserRequestedDetailsEvent>().Subscribe(async a => await UserRequestedAppointmentDetails(a));
            eventAggregator.GetEvent<UserRequestedDeleteEvent>().Subscribe(UserRequestedAppointmentDelete);
            eventAggregator.GetEvent<UserRequestedCreateEvent>().Subscribe(UserRequestedAppointmentCreate);
            eventAggregator.GetEvent<UserRequestedEditCalendarEvent>().Subscribe(EditCalendar);
            // Watcher events keep the badge counts live after construction.
            watcher.InvitationCountChanged += (s, e) => Notifications.InvitationsCount = e;
            watcher.UpcomingCountChanged += (s, e) => Notifications.UpcomingCount = e;
            // Seed the counts from the watcher's current values so the badges are right before its
            // first change event.
            Notifications.UpcomingCount = watcher.UpcomingCount;
            Notifications.InvitationsCount = watcher.InvitationCount;
        }



        public ObservableCollection<CalendarViewModel> Calendars { get; set; }

        public DelegateCommand CreateAppointmentCommand { get; set; }

        public DelegateCommand<int?> EditCalendarCommand { get; }

        public Infrastructure.Model.Controls.FilterableList<CalendarViewModel> Filterable { get; private set; }

        public DelegateCommand ManageIncomingAppointmentsCommand { get; }

        public DelegateCommand ManageInvitationsCommand { get; }

        public AppointmentsNotificationsVM Notifications { get; set; }

        public DelegateCommand ResetCommand { get; }

        public string SearchText
        {
            get => searchText;

            set
            {
                // SetProperty returns false when the value is unchanged, so the list is
                // re-filtered only on a real change.
                if (SetProperty(ref searchText, value))
                {
                    Filterable.Refresh();
                }
            }
        }

        public CalendarViewModel SelectedCalendar
        {
            get => selectedCalendar;

            set
            {
                // Clearing the selection does not navigate; any other selection loads CalendarPage
                // in RightRegion with the calendar's Id as the calendarId query value.
                if (SetProperty(ref selectedCalendar, value) && value != null)
                {
                    regionManager.RequestNavigate("RightRegion", $"{nameof(Client2.Views.Calendars.CalendarPage)}?calendarId={value.Id}");
                }
            }
        }
        #region Navigation
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance, so OnNavigatedTo rebuilds its state
            // on every visit.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Tells the menu to mark the Calendar entry as selected.
            eventAggregator.GetEvent<UpdateSelectedCategory>().Publish(Infrastructure.Events.MenuEvents.MenuId.Calendar);

            // The list is rebuilt from the service on every navigation, and each item gets the
            // aggregator, unlike the sample items.
            var list = service.GetAllCalendars().ToList().ConvertAll(c => new CalendarViewModel(c, eventAggregator));
            Calendars = new ObservableCollection<CalendarViewModel>(list);

            // First throws when no calendar has IsMine set. The setter then navigates the right
            // region to the user's own calendar.
            SelectedCalendar = Calendars.First(c => c.IsMine);
            // Sorting puts IsMine first (the true flag), then sorts by Name.
            Filterable = new Infrastructure.Model.Controls.FilterableList<CalendarViewModel>(
                Calendars,
                new[]
                {
                    nameof(CalendarViewModel.IsMine),
                },
                new[]
                {
                    new Infrastructure.Model.Controls.Sorting(nameof(CalendarViewModel.IsMine), true),
                    new Infrastructure.Model.Controls.Sorting(nameof(CalendarViewModel.Name)),
                });

            // A calendar that is not the user's own is hidden when the user has no permission
            // entry on it or that entry is None. The remaining calendars must contain the search
            // text, ignoring case. An empty search text matches every name, so after ResetCommand
            // only the permission rule applies. For example, "team" matches "Team Meetings".
            Filterable.SetFilterConcrete(model =>
            {
                var permission = model.Calendar.GetPermission(userService.MyId);
                if (!model.IsMine && (permission == null || permission.Permission == CalendarPermissionType.None))
                {
                    return false;
                }

                if (searchText != null && !model.Name.Contains(searchText, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            });
            // Filterable's setter raises no notification, so the view is told here that the
            // instance was replaced.
            RaisePropertyChanged(nameof(Filterable));
        }
        #endregion

        /// <summary>
        /// The new appointment starts now and lasts one hour on the default calendar. It is sent to
        /// the service only when the dialog reports a save.
        /// </summary>
        async void CreateAppointment()
        {
            var appointment = Infrastructure.Model.Calendars.Appointment.InTimePeriod(new DateTimeRange(DateTime.Now, DateTime.Now.AddHours(1)))
                .OnCalendar(service.DefaultCalendarId);
            bool saved = await OpenAppointmentDialog(appointment, isNew: true);
            if (saved)
            {
                // The current user is removed from the list passed to the service, so only the
                // other participants are notified.
                IEnumerable<string> participantsWithoutMyself = appointment.ParticipantsIds.Where(id => id != userService.MyId); // notify other participants
                service.CreateAppointment(appointment, participantsWithoutMyself.ToList());
            }
        }
        async void EditCalendar(Infrastructure.Model.Calendars.Calendar calendar)
        {
            // The dialog edits a copy without appointments, so cancelling leaves the original
            // calendar unchanged.
            var clone = new Infrastructure.Model.Calendars.Calendar(calendar.Data.CloneWithoutAppointments(), userService); 
            // The cast requires the dialog to close with a bool result. isDialogOpened follows the
            // dialog's open and close callbacks.
            bool saved = (bool)await DialogHost.Show(new CalendarFormDialog(new ViewModel.Calendars.UpdateCalendarViewModel(clone, userService, eventAggregator)), "RootDialog",
                            (a, b) => isDialogOpened = true,
                            (a, b) =>
                            {
                                isDialogOpened = false;
                            });
            // Only the sharing permissions of the edited copy are saved; other fields changed in
            // the dialog are not sent.
            if(saved)
            service.UpdateCalendarSharing(clone.Id, clone.Permissions);
        }
        void ManageIncomingAppointments()
        {
            // Only one incoming-appointments window is allowed; if one is open, it is flashed
            // instead of opening another.
            if (!WindowTools.IsWindowOpen<IncomingAppointmentsWindow>(""))
            {
                var vm = new IncomingAppointmentsViewModel(service.GetUpcomingAppointments(), eventAggregator, service);
                var incomingAppointmentsWindow = new IncomingAppointmentsWindow(vm);
                incomingAppointmentsWindow.Show();
            }
            else
            {
                var window = Application.Current.Windows.OfType<IncomingAppointmentsWindow>().FirstOrDefault();
                if (window is null)
                {
                    return;
                }

                WindowFlasher.FlashWindow(window, 3);
            }
        }
        async void ManageInvitations()
        {
            var invitations = service.GetCurrentAppointmentsWithInvitations();
            var vm = new ManageInvitationsViewModel(invitations, eventAggregator, service, userService);
            var dialog = new ManageInvitationsDialog(vm);
            // Each true result shows the details of the selected invitation and then reopens this
            // dialog with the same view model; a false result ends the loop.
            while ((bool)await dataWindow.Show(dialog))
            {
                await UserRequestedAppointmentDetails(vm.SelectedAppointment.Model);
            }
        }
        async Task<bool> OpenAppointmentDetailsDialog(Infrastructure.Model.Calendars.Appointment appointment)
        {
            var vm = new DetailsAppointmentViewModel(appointment, eventAggregator, userService, service);
            var dialog = new DetailsAppointmentDialog(vm);
            // If the shared window is already showing, this returns false without opening
            // anything, which also ends the caller's details loop.
            return dataWindow.IsOpened ? false : (bool)await dataWindow.Show(dialog);
        }
        async Task<bool> OpenAppointmentDialog(Infrastructure.Model.Calendars.Appointment appointment, bool isNew = false)
        {
            var vm = new CreateAppointmentViewModel(appointment, eventAggregator, service, userService, isNew);
            var dialog = new AppointmentFormDialog(vm);

            return dataWindow.IsOpened ? false : (bool)await dataWindow.Show(dialog);
        }
        /// <summary>
        /// Same flow as CreateAppointment, except the time range comes from the event that
        /// requested the create.
        /// </summary>
        async void UserRequestedAppointmentCreate(DateTimeRange range)
        {
            var appointment = Infrastructure.Model.Calendars.Appointment.InTimePeriod(range)
                .OnCalendar(service.DefaultCalendarId);
            bool saved = await OpenAppointmentDialog(appointment, isNew: true);
            if (saved)
            {
                IEnumerable<string> participantsWithoutMyself = appointment.ParticipantsIds.Where(id => id != userService.MyId); // notify other participants
                service.CreateAppointment(appointment, participantsWithoutMyself.ToList());
            }
        }
        async void UserRequestedAppointmentDelete(Infrastructure.Model.Calendars.Appointment appointment)
        {
            // A recurring appointment asks whether to remove the whole series, and the Yes/No
            // answer is passed as the remove-all flag. Any other appointment removes only itself.
            if (appointment.CycleId != null)
            {
                var dialog = new Client2.Views.Controls.YesNoDialog(new ViewModel.Controls.DialogVM(
                    (string)Application.Current.Resources["DoYouWantRemoveWholeSeries"],
                    (string)Application.Current.Resources["DoYouWantRemoveWholeSeriesDesc"]));
                bool shouldRemoveAll = (bool)await DialogHost.Show(dialog, "RootDialog");
                this.service.RemoveAppointment(appointment, shouldRemoveAll);
            }
            else
            {
                this.service.RemoveAppointment(appointment, false);
            }
        }
        /// <summary>
        /// A true result from the details dialog means an edit was requested. The edit returns the
        /// appointment reloaded from the service, so the next details dialog shows the saved
        /// values. The loop ends when the dialog closes with false or cannot open.
        /// </summary>
        async Task UserRequestedAppointmentDetails(Infrastructure.Model.Calendars.Appointment appointment)
        {
            while (await OpenAppointmentDetailsDialog(appointment))
            {
                appointment = await UserRequestedAppointmentEdit(appointment);
            }
        }
        async Task<Infrastructure.Model.Calendars.Appointment> UserRequestedAppointmentEdit(Infrastructure.Model.Calendars.Appointment appointment)
        {
            // A non-editable appointment opens its details again instead. That call starts its own
            // nested details loop, which must end before this method returns.
            if (appointment.IsEditable)
            {
                // Editing a clone keeps the displayed appointment unchanged if the dialog is
                // cancelled.
                var clone = new Infrastructure.Model.Calendars.Appointment(appointment.Data.Clone(), true);
                bool saved = await OpenAppointmentDialog(clone);
                if (saved)
                {
                    IEnumerable<string> participantsWithoutMyself = clone.ParticipantsIds.Where(id => id != userService.MyId); // notify other participants
                    service.UpdateAppointment(clone, participantsWithoutMyself.ToList());
                }
            }
            else
            {
                await UserRequestedAppointmentDetails(appointment);
            }
            // The appointment is reloaded by Id whether or not anything was saved, so the caller
            // always gets the service's current copy.
            return service.GetAppointment(appointment.Id);
        }

    }
}
