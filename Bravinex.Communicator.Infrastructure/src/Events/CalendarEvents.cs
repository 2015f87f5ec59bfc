/*
 * Prism pub-sub events through which the calendar UI announces requests about appointments and
 * calendars to subscribers it holds no reference to.
 */
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Calendars;

namespace Bravinex.Communicator.Infrastructure.Events
{
    public class CalendarEvents
    {
        public class UserRequestedEditEvent : Prism.Events.PubSubEvent<Appointment>
        {
        }

        public class UserRequestedDetailsEvent : Prism.Events.PubSubEvent<Appointment>
        {
        }

        public class UserRequestedDeleteEvent : Prism.Events.PubSubEvent<Appointment>
        {
        }

        public class UserRequestedEditCalendarEvent : Prism.Events.PubSubEvent<Calendar>
        {
        }

        /// <summary>
        /// Carries a DateTimeRange rather than an Appointment or Calendar like its siblings.
        /// </summary>
        public class UserRequestedCreateEvent : Prism.Events.PubSubEvent<DateTimeRange>
        {
        }
    }
}
