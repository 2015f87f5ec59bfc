/*
 * Wraps one Appointment model for display in calendar views, exposing most of its fields as
 * pass-through properties so edits write straight into the model. Its four commands do no work
 * themselves: each publishes the wrapped model on a Prism event through the shared event
 * aggregator, leaving edit, delete and details handling to whichever subscriber listens. Command
 * availability is read from the appointment's IsEditable and AreDetailsViewable flags each time
 * CanExecute is queried.
 */
using System;

using Prism.Commands;
using Prism.Events;

using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Users;
using static Bravinex.Communicator.Infrastructure.Events.CalendarEvents;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Bravinex.Communicator.Infrastructure.Service.Tools;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class BravinexAppointmentViewModel : ApointmentViewModel, ISelectable
    {
        #region Properties
        public Appointment Model { get; }
        public UserVM Author { get; private set; }
        /// <summary>
        /// Counts participants beyond the first one. With three participants it returns "+2". With
        /// one participant, none, or a null list the count is not positive (or is null), so the
        /// property returns null and nothing is shown.
        /// </summary>
        public string AdditionalParticipantsCount
        {
            get
            {
                var count = Model.Participants?.Count - 1;

                if (count > 0)
                    return $"+{count}";
                else
                    return null;
            }
        }
        public string Description { get { return Model.Description; } set { Model.Description = value; } }
        public DateTime Start { get { return Model.Start; } set { Model.Start = value; } }
        /// <summary>
        /// Formatted with the "d" standard pattern, the current culture's short date;
        /// IncomingAppointmentsViewModel passes this property to its FilterableList by name.
        /// </summary>
        public string StartDateShort { get { return Model.Start.ToString("d"); } }
        public string EndDateShort { get { return Model.End.ToString("d"); } }
        public bool HasCycle { get { return Model.CycleId.HasValue; } }
        public DateTime End { get { return Model.End; } set { Model.End = value; } }
        public string Location { get { return Model.Location; } set { Model.Location = value; } }
        /// <summary>
        /// Only Status raises a change notification. The other setters write to the model silently,
        /// so bindings to them refresh only when something else raises PropertyChanged.
        /// </summary>
        public AppointmentStatus Status { get { return Model.Status; } set { Model.Status = value; RaisePropertyChanged(nameof(Status)); } }
        public bool IsMine { get { return Model.IsMine; } }
        public bool IsFromForeignCalendar { get { return Model.IsFromForeignCalendar(); } }


        #region View properties
        public bool AvatarVisibility { get; set; }
        public bool AcceptanceVisibility { get; set; }
        public InvitationStatus InvitationStatus { get; set; }

        public DelegateCommand UpdateCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public DelegateCommand DetailsCommand { get; }
        public DelegateCommand UpdateOrDetailsCommand { get; }

        public bool IsSelected { get; set; }
        public System.Windows.Media.SolidColorBrush AccentColor { get; internal set; }
        #endregion
        #endregion

        #region Variables
        IEventAggregator eventAggregator;
        #endregion

        #region Constructor
        public BravinexAppointmentViewModel(Appointment appointment, IEventAggregator eventAggregator) : base(appointment)
        {
            Model = appointment;
            this.eventAggregator = eventAggregator;

            // UpdateOrDetails is gated on AreDetailsViewable, not IsEditable. When it is allowed,
            // it opens edit for editable appointments and read-only details otherwise.
            UpdateOrDetailsCommand = new DelegateCommand(UpdateOrDetails, () => { return appointment.AreDetailsViewable; });
            UpdateCommand = new DelegateCommand(RequestedEdit, () => appointment.IsEditable);
            DeleteCommand = new DelegateCommand(RequestedDelete, () => appointment.IsEditable);
            DetailsCommand = new DelegateCommand(RequestedDetails, () => appointment.AreDetailsViewable);

            Description = appointment.Description;
            Location = appointment.Location;


            // Author stays null when UserFactory.Instance is null, so views binding to it must
            // cope with a missing author.
            Author = UserFactory.Instance?.Create(appointment.AuthorId);


        }
        #endregion

        #region Eents
        void UpdateOrDetails()
        {
            if (Model.IsEditable)
                RequestedEdit();
            else
                RequestedDetails();
        }

        void RequestedDelete()
        {
            // The payload is the model, not this view model, so subscribers receive the same
            // Appointment instance this wrapper edits.
            eventAggregator.GetEvent<UserRequestedDeleteEvent>().Publish(Model);
        }
        void RequestedEdit()
        {
            eventAggregator.GetEvent<UserRequestedEditEvent>().Publish(Model);
        }
        void RequestedDetails()
        {
            eventAggregator.GetEvent<UserRequestedDetailsEvent>().Publish(Model);
        }
        #endregion
    }
}
