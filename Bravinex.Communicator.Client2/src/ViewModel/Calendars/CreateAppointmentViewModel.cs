/*
 * Edits one appointment in a dialog. The constructor splits the appointment's Start and End into
 * separate date and time fields. Each change to those four properties recombines them into Start
 * and End, pushes the end forward when it no longer follows the start, and raises ErrorsChanged so
 * bound controls query GetErrors again. Participants other than the current user are kept in a
 * local collection that is updated together with Model.Participants on each add and remove. The
 * cycle and participant dialogs write their results back to Model, while Save and Cancel only
 * report true or false through ResultReturned.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Client2.Views.Calendars;
using Bravinex.Communicator.Client2.Views.User;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Bravinex.Communicator.Infrastructure.Service;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class CreateAppointmentViewModel : BravinexAppointmentViewModel, INotifyDataErrorInfo, IResultWindow
    {
        /// <summary>
        /// Host for the recurrence dialog; the participant picker goes through DialogHost instead.
        /// </summary>
        private readonly ResultWindow dataWindow = new ResultWindow();

        private DateTime endDate;
        private DateTime endTime;
        /// <summary>
        /// Participants shown for editing, without the current user; each add and remove is applied
        /// both here and to Model.Participants so the two stay in step.
        /// </summary>
        private ObservableCollection<AppointmentParticipantDTO> invitedUsers;
        private CalendarService service;
        private DateTime startDate;
        private DateTime startTime;
        private UserService userService;

        public CreateAppointmentViewModel(Appointment appointment, IEventAggregator eventAggregator, CalendarService service,
            UserService userService, bool isNewAppointment)
            : base(appointment, eventAggregator)
        {
            this.service = service;
            this.userService = userService;
            this.isNewAppointment = isNewAppointment;
            startTime = appointment.Start;
            endTime = appointment.End;
            startDate = appointment.Start.Date;
            endDate = appointment.End.Date;
            // The can-execute lambda captures the constructor argument rather than the field, so
            // the command is enabled only for new appointments and that does not change
            // afterwards.
            SetCycleCommand = new DelegateCommand(OpenSetCycleDialog, () => isNewAppointment);
            AddParticipantsCommand = new DelegateCommand(OpenSelectUsersDialog);
            RemoveParticipantCommand = new DelegateCommand<string>(RemoveParticipant);
            SaveCommand = new DelegateCommand(ExecuteSave);
            CancelCommand = new DelegateCommand(ExecuteCancel);

            Calendar = new CalendarViewModel(service.GetCalendar(appointment.CalendarId), eventAggregator);
            Statuses = new AppointmentStatusesVM();

            // The current user is left out of the editable list, so RemoveParticipant cannot
            // remove them.
            var view = appointment.Participants.Where(p => p.InvitedUserId != userService.MyId);
            invitedUsers = new ObservableCollection<AppointmentParticipantDTO>(view);
            InvitedUsers =
                new ObservableViewModelCollection<AppointmentParticipantViewModel, AppointmentParticipantDTO>(invitedUsers,
                    p => new AppointmentParticipantViewModel(p, userService), false);
            // Loads the stored recurrence so HasCycle and the cycle dialog start from it.
            if (Model.CycleId.HasValue)
            {
                Model.Cycle = service.GetAppointmentCycle(Model.CycleId.Value);
            }
        }

        /// <summary>
        /// Starts from a copy of the loaded cycle's data, or from a new cycle running from
        /// StartDate to one month later (10 Mar to 10 Apr, for example). When CycleId is set, that
        /// cycle is replaced by a fresh fetch from the service. On a true dialog result, the fields
        /// of that same instance are copied into a new DTO on Model.Data.
        /// </summary>
        private async void OpenSetCycleDialog()
        {
            AppointmentCycle cycle = null;
            if (Model.Cycle != null)
            {
                cycle = new AppointmentCycle(Model.Cycle.Data);
            }
            else
            {
                cycle = new AppointmentCycle();
                cycle.InclusiveStart = StartDate;
                cycle.ExclusiveEnd = StartDate.AddMonths(1);
            }

            if (Model.CycleId.HasValue)
            {
                cycle = service.GetAppointmentCycle(Model.CycleId.Value);
            }

            CreateAppointmentCycleViewModel model = new CreateAppointmentCycleViewModel(cycle);
            var content = new CreateAppointmentCycleDialog(model);
            var vm = await dataWindow.Show(content);
            if (vm is bool resultend && resultend)
            {
                Model.Data.Cycle = new AppointmentCycleDTO()
                {
                    Cycle = cycle.Cycle,
                    InclusiveStart = cycle.InclusiveStart,
                    ExclusiveEnd = cycle.ExclusiveEnd,
                    EventStartDate = cycle.EventStartDate,
                    EventEndDate = cycle.EventEndDate
                };
                Model.Cycle = cycle;
            }

            // This check runs whatever the dialog returned, so a disabled cycle clears both the
            // DTO and the loaded cycle even after a cancel.
            if (!model.IsEnabled)
            {
                Model.Data.Cycle = null;
                Model.Cycle = null;
            }

            // HasCycle is computed, so it needs an explicit notification after Model changes.
            RaisePropertyChanged(nameof(HasCycle));
            RaisePropertyChanged(nameof(Model));
        }

        /// <summary>
        /// A stored CycleId keeps this true even after Model.Cycle has been cleared.
        /// </summary>
        public bool HasCycle => Model.Cycle != null || Model.CycleId.HasValue;

        /// <summary>
        /// Save and Cancel do no work themselves; the result flag goes to whoever listens on
        /// ResultReturned.
        /// </summary>
        private void ExecuteCancel()
        {
            ResultReturned?.Invoke(this, false);
        }

        private void ExecuteSave()
        {
            ResultReturned?.Invoke(this, true);
        }

        /// <summary>
        /// Removes the first participant with that user id from both lists; an unknown id does
        /// nothing.
        /// </summary>
        private void RemoveParticipant(string userId)
        {
            AppointmentParticipantDTO participant = invitedUsers.FirstOrDefault(u => u.InvitedUserId == userId);
            if (participant != null)
            {
                invitedUsers.Remove(participant);
                Model.Participants.Remove(participant);
            }
        }

        public DelegateCommand SetCycleCommand { get; }
        public DelegateCommand AddParticipantsCommand { get; }
        public DelegateCommand<string> RemoveParticipantCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public CalendarViewModel Calendar { get; }

        public DateTime EndDate
        {
            get => endDate;
            set
            {
                // SetProperty returns false for an unchanged value, so nothing is recombined or
                // revalidated in that case.
                if (SetProperty(ref endDate, value))
                {
                    UpdateModelDates();
                    RaiseValidationChanged(nameof(StartDate));
                }
            }
        }

        public DateTime EndTime
        {
            get => endTime;
            set
            {
                if (SetProperty(ref endTime, value))
                {
                    UpdateModelDates();
                    RaiseValidationChanged(nameof(EndDate), nameof(StartDate));
                }
            }
        }

        public ObservableViewModelCollection<AppointmentParticipantViewModel, AppointmentParticipantDTO> InvitedUsers { get; }

        public DateTime StartDate
        {
            get => startDate;
            set
            {
                // The end is adjusted first, so UpdateModelDates stores the new start together
                // with the corrected end.
                if (SetProperty(ref startDate, value))
                {
                    MoveEndDateIfSmallerThanStartDate();
                    UpdateModelDates();
                    RaiseValidationChanged(nameof(EndDate));
                }
            }
        }

        public DateTime StartTime
        {
            get => startTime;
            set
            {
                if (SetProperty(ref startTime, value))
                {
                    MoveEndDateIfSmallerThanStartDate();
                    UpdateModelDates();
                    RaiseValidationChanged(nameof(EndDate), nameof(StartDate));
                }
            }
        }

        /// <summary>
        /// When the combined start reaches or passes the combined end, the end becomes the start
        /// plus one hour. A start of 10 Mar 23:30 gives an end date of 11 Mar and an EndTime of
        /// 00:30 on the minimum date, since only its time of day is read. EndDate and EndTime are
        /// set through their setters, which recombine End and raise validation.
        /// </summary>
        private void MoveEndDateIfSmallerThanStartDate()
        {
            if ((StartDate + StartTime.TimeOfDay) >= EndDate + EndTime.TimeOfDay)
            {
                DateTime time = (StartDate + StartTime.TimeOfDay).AddMinutes(60);
                EndDate = time.Date;
                EndTime = new DateTime(time.TimeOfDay.Ticks);
            }
        }

        public AppointmentStatusesVM Statuses { get; }

        private bool hasErrors;

        private bool isNewAppointment;

        /// <summary>
        /// Runs the full validation on every read and stores the outcome through SetProperty, which
        /// raises PropertyChanged when the value flips.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                SetProperty(ref hasErrors, GetErrors("All").Cast<string>().Count() > 0);
                return hasErrors;
            }
        }

        public string WindowsTitle => (string)System.Windows.Application.Current.Resources["Appointment"];

        public WindowStartupLocation StartupLocation => WindowStartupLocation.CenterOwner;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public event EventHandler<object> ResultReturned;

        /// <summary>
        /// This is a lazy iterator: the name "All" yields every error, and any other name yields
        /// only the errors tied to that property. Both date properties share the range rule, which
        /// fails when End is less than five minutes after Start, as in 10:00 to 10:03. The one-hour
        /// push in MoveEndDateIfSmallerThanStartDate does not prevent that gap, because it reacts
        /// only to an end at or before the start.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            bool IsRequested(string property) => propertyName == "All" || propertyName == property;

            if (IsRequested(nameof(Title)) && string.IsNullOrWhiteSpace(Title))
            {
                yield return (string)System.Windows.Application.Current.Resources["TitleCannotBeEmpty"];
            }

            if ((IsRequested(nameof(StartDate)) || IsRequested(nameof(EndDate))) &&
                (End - Start) < TimeSpan.FromMinutes(5))
            {
                yield return (string)System.Windows.Application.Current.Resources["EndDateHastToBeGrater"];
            }
        }

        private async void OpenSelectUsersDialog()
        {
            // Users already invited are removed from the candidates so they cannot be added twice.
            List<string> removeUsers = invitedUsers.Select(u => u.InvitedUserId).ToList();
            var users = userService.GetUsersIds().Except(removeUsers);
            var showusers = userService.GetUsersByIds(users);

            SelectUsersConfirmationVM vm = new SelectUsersConfirmationVM(showusers.ToList(), userService);

            // Shown on the DialogHost identified as AppointmentDialog, which the owning view has
            // to provide.
            var result = await DialogHost.Show(new SelectUsersDialog(vm), "AppointmentDialog");

            if (result is bool showresult && showresult)
            {
                // New participants carry only the user id and are added to both lists.
                var addnewUsers = vm.SelectedUsers.Select(u => new AppointmentParticipantDTO() {InvitedUserId = u.Id}).ToList();
                invitedUsers.AddRange(addnewUsers);
                Model.Participants.AddRange(addnewUsers);
            }
        }

        /// <summary>
        /// Tells bound controls to query GetErrors again for each named property; the range rule
        /// spans both dates, which is why a change to one date also signals the other.
        /// </summary>
        private void RaiseValidationChanged(params string[] properties)
        {
            foreach (string property in properties)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Takes the date part from the date field and the time of day from the time field:
        /// StartDate 10 Mar plus a StartTime of 14:15 gives Start 10 Mar 14:15.
        /// </summary>
        private void UpdateModelDates()
        {
            Start = StartDate + StartTime.TimeOfDay;
            End = EndDate + EndTime.TimeOfDay;
        }
    }
}
