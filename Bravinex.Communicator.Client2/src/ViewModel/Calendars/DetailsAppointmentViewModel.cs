/*
 * Backs an appointment details dialog that reports back through ResultReturned: true for the save
 * command and false for cancel. The constructor gathers everything it shows up front. It wraps the
 * appointment, resolves its calendar and status, and builds one participant view model per invited
 * user, so nothing is reloaded after construction.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

using Prism.Commands;
using Prism.Events;

using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using static Bravinex.Communicator.Infrastructure.Events.CalendarEvents;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Client2.Factories;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class DetailsAppointmentViewModel : IResultWindow
    {
        #region Properties
        public BravinexAppointmentViewModel Appointment { get; }
        public CalendarViewModel Calendar { get; }
        public AppointmentStatusVM Status { get; }

        public DelegateCommand SaveCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public ObservableViewModelCollection<AppointmentParticipantViewModel, AppointmentParticipantDTO> InvitedUsers { get; private set; }

        public event EventHandler<object> ResultReturned;

        /// <summary>
        /// The title comes from the application's resource dictionary under the
        /// "AppointmentDetails" key, so it follows whichever resources are loaded.
        /// </summary>
        public string WindowsTitle { get { return (string)Application.Current.Resources["AppointmentDetails"]; } }
        public WindowStartupLocation StartupLocation { get { return WindowStartupLocation.CenterOwner; } }
        #endregion

        #region Variables
        ObservableCollection<AppointmentParticipantDTO> invitedUsers;
        #endregion

        #region Constructor
        public DetailsAppointmentViewModel(Appointment appointment, IEventAggregator eventAggregator, UserService userService, CalendarService calendarService)
        {
            Appointment = new BravinexAppointmentViewModel(appointment, eventAggregator);



            // When the calendar service has no calendar for this id, a local Calendar is built
            // instead. It is owned by the appointment's author and named after the author's
            // display name, which is null when the user service cannot find the user.
            var Model = calendarService.GetCalendar(appointment.CalendarId) ?? new Calendar(new CalendarDTO() { OwnerId = appointment.AuthorId, Name = userService.GetUser(appointment.AuthorId)?.DisplayName }, userService);
            Calendar = new CalendarViewModel(Model, eventAggregator);

            Status = new AppointmentStatusesVM().GetByStatus(appointment.Status);

            SaveCommand = new DelegateCommand(ExecuteSave);
            CancelCommand = new DelegateCommand(ExecuteCancel);

            // The participants are copied into a local collection before being wrapped.
            // ObservableCollection's constructor throws on a null source, so the appointment must
            // carry a participant list here.
            invitedUsers = new ObservableCollection<AppointmentParticipantDTO>(appointment.Participants);
            InvitedUsers = new ObservableViewModelCollection<AppointmentParticipantViewModel, AppointmentParticipantDTO>(invitedUsers, p => new AppointmentParticipantViewModel(p, userService), false);
        }
        #endregion

        #region Private methods
        private void ExecuteCancel()
        {
            // Both results only raise the event; whoever opened the window decides what true or
            // false means.
            ResultReturned?.Invoke(this, false);
        }

        private void ExecuteSave()
        {
            ResultReturned?.Invoke(this, true);
        }
        #endregion
    }
}
