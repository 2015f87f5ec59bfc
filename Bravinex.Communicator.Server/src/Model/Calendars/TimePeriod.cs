using System;

namespace Bravinex.Communicator.Server.Model.Calendars
{
    /// <summary>
    /// A period from Start (included) up to End (excluded). An End not after Start makes the
    /// period empty.
    /// </summary>
    public class TimePeriod
    {
        public TimePeriod(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }

        public DateTime End { get; }

        public bool IsEmpty => End <= Start;

        /// <summary>
        /// Whether any part of the given day lies in the period, so a period starting or ending at
        /// 14:00 holds that day, and one ending at midnight does not hold the day that begins then.
        /// </summary>
        public bool TouchesDay(DateTime day)
        {
            return !IsEmpty && day.Date >= Start.Date && day.Date < End;
        }
    }
}
