using System;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// The spans the calendar views show; weeks start on Monday.
    /// </summary>
    public static class CalendarHelper
    {
        /// <summary>
        /// The week holding the date: from its Monday to the next Monday.
        /// </summary>
        public static DateTimeRange GetWeekSpan(DateTime date)
        {
            var monday = WeekStart(date);
            return new DateTimeRange(monday, monday.AddDays(7));
        }

        /// <summary>
        /// The whole weeks that hold the date's month, so the span starts and ends with days of
        /// the neighbouring months when the month does not.
        /// </summary>
        public static DateTimeRange GetMonthSpan(DateTime date)
        {
            var first = new DateTime(date.Year, date.Month, 1);
            var next = first.AddMonths(1);
            var end = WeekStart(next) == next ? next : WeekStart(next).AddDays(7);
            return new DateTimeRange(WeekStart(first), end);
        }

        private static DateTime WeekStart(DateTime date)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        }
    }
}
