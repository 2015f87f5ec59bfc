/*
 * Holds the appointment view models shown for one calendar day and lets the user request a new
 * appointment on it. Every appointment added through AddAppointment or ReplaceAllApointments is
 * told this day is its parent. The monthly view's drop handler uses that parent to find the day an
 * item is dragged from.
 */
using Bravinex.Communicator.Common.Tools;
using static Bravinex.Communicator.Infrastructure.Events.CalendarEvents;
using Bravinex.Communicator.Infrastructure.MVVM;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class DayViewModel<T> : BindableBase where T : ApointmentViewModel
    {
        public RangeEnabledObservableCollection<T> Apointments { get; set; }
        public DelegateCommand CreateCommand { get; }
        public DateTime Date { get; }
        public int DayOfMonth { get; set; }
        public int DayOfWeek { get { return (int)Date.DayOfWeek; } }
        public bool IsEnabled { get; set; }
        public bool IsToday { get; set; }
        
        protected IEventAggregator eventAggregator;




        public DayViewModel(DateTime date, IEventAggregator eventAggregator, bool isEnabled = true, bool isToday = false)
        {

            Apointments = new RangeEnabledObservableCollection<T>();
            this.eventAggregator = eventAggregator;
            this.Date = date;
            DayOfMonth = date.Day;
            IsEnabled = isEnabled;
            IsToday = isToday;
            CreateCommand = new DelegateCommand(RequestedCreateAppointment);


        }

        public void AddAppointment(T apointment)
        {
            apointment.SetParent(this);
            Apointments.Add(apointment);
        }
        public void RemoveAllApointments()
        {
            Apointments.Clear();
        }

        public void RemoveAppointment(T apointment)
        {
            // The item's parent is left unchanged here; a drop re-parents it by calling
            // AddAppointment on the target day.
            Apointments.Remove(apointment);
        }

        /// <summary>
        /// Parents are set before the collection is cleared, and then the whole sequence is
        /// inserted through InsertRange. The sequence is enumerated twice, once for each step.
        /// </summary>
        public void ReplaceAllApointments(System.Collections.Generic.IEnumerable<T> appointments)
        {
            foreach (T apointment in appointments)
            {
                apointment.SetParent(this);
            }
            Apointments.Clear();
            Apointments.InsertRange(appointments);
        }
        void RequestedCreateAppointment()
        {
            // Proposes a one-hour slot on this day starting at the current time of day. For
            // example, if this is the 5th and the time is now 09:15, the range runs from the 5th
            // at 09:15 to 10:15.
            eventAggregator.GetEvent<UserRequestedCreateEvent>().Publish(new DateTimeRange(Date + DateTime.Now.TimeOfDay, Date + DateTime.Now.TimeOfDay.Add(TimeSpan.FromHours(1))));
        }



    }
}
