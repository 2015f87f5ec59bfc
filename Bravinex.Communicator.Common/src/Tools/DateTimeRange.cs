using System;
using System.Collections.Generic;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// A period from From up to To. Days are counted with To excluded, so a range from one
    /// midnight to the next holds one day.
    /// </summary>
    public class DateTimeRange
    {
        public DateTimeRange(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        public DateTime From { get; }

        public DateTime To { get; }

        public bool IsInRange(DateTime date)
        {
            return date >= From && date < To;
        }

        /// <summary>
        /// The dates of the days the range touches, from From's day up to the last day before To.
        /// </summary>
        public IEnumerable<DateTime> EnumerateDays()
        {
            for (var day = From.Date; day < To; day = day.AddDays(1))
            {
                yield return day;
            }
        }

        /// <summary>
        /// From, then every seventh day after it, up to and including To itself when it falls on
        /// that step, so a range of whole weeks ends with its exclusive bound.
        /// </summary>
        public IEnumerable<DateTime> EnumerateWeeks()
        {
            for (var week = From; week <= To; week = week.AddDays(7))
            {
                yield return week;
            }
        }

        /// <summary>
        /// Widens the range to whole weeks counted from 1 January, as the week cache counts them
        /// (day of the year divided by seven): From moves back to its week's first day and To
        /// forward to the first day of the next week.
        /// </summary>
        public DateTimeRange ToAbsoluteWeekRange()
        {
            var start = AbsoluteWeekStart(From);
            var end = AbsoluteWeekStart(To);
            if (end < To)
            {
                end = AbsoluteWeekStart(end.AddDays(end.DayOfYear < 7 ? 7 - end.DayOfYear : 7));
            }
            return new DateTimeRange(start, end);
        }

        private static DateTime AbsoluteWeekStart(DateTime date)
        {
            var week = date.DayOfYear / 7;
            return week == 0 ? new DateTime(date.Year, 1, 1) : new DateTime(date.Year, 1, 1).AddDays(week * 7 - 1);
        }
    }
}
