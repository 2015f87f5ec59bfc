/*
 * Wraps a calendar model for binding, exposing its id, name, ownership and its owner as a user
 * view model. UpdateCommand is enabled only for the user's own calendars and publishes an edit
 * request for the calendar through the event aggregator.
 */
namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    using Common.Tools;
    using Factories;
    using static Infrastructure.Events.CalendarEvents;
    using Infrastructure.Model.Calendars;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Mvvm;
    using System.Windows;
    using Users;

    public class CalendarViewModel : BindableBase, ISelectable
    {
        private IEventAggregator eventAggregator;
        private bool isSelected;

        public CalendarViewModel(Calendar calendar, IEventAggregator eventAggregator) 
        { 
            this.Calendar = calendar;
            this.eventAggregator = eventAggregator;
            // Owner stays null when no UserFactory instance exists.
            this.Owner = UserFactory.Instance?.Create(calendar.Owner);
            this.UpdateCommand = new DelegateCommand(this.UserRequestedUpdate, () => this.IsMine);
        }

        public Calendar Calendar { get; }
        public int Id => this.Calendar.Id;
        public string Name => this.Calendar.Name;
        public UserVM Owner { get; set; }
        public DelegateCommand UpdateCommand { get; }

        public bool IsSelected
        {
            get => this.isSelected; 
            set => SetProperty(ref this.isSelected, value);
        }

        public bool IsMine => Calendar.IsMine;
        /// <summary>
        /// The label comes from the application resources CalendarMine or CalendarOtherUser.
        /// </summary>
        public string Mine => IsMine ? (string)Application.Current.Resources["CalendarMine"] : (string)Application.Current.Resources["CalendarOtherUser"];

        private void UserRequestedUpdate()
        {
            this.eventAggregator.GetEvent<UserRequestedEditCalendarEvent>().Publish(this.Calendar);
        }
    }
}
