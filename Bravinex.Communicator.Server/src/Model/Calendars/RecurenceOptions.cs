using Bravinex.Communicator.Common.SharedModel;
using Dates.Recurring;
using System.Globalization;

namespace Bravinex.Communicator.Server.Model.Calendars
{
    /// <summary>
    /// The server's reading of the recurrence rule the client writes into a cycle's text:
    /// "type|interval|days of week|week index|day of month|month index", every field an integer.
    /// </summary>
    public class RecurenceOptions
    {
        public RecurenceGeneratorType GeneratorType { get; set; }

        /// <summary>
        /// Days, weeks, months or years between two repetitions, depending on the generator type.
        /// </summary>
        public int Interval { get; set; } = 1;

        /// <summary>
        /// Week days, a combination of flags.
        /// </summary>
        public Day DaysOfWeek { get; set; }

        /// <summary>
        /// Which of the month's DaysOfWeek is meant, for the generators "at day".
        /// </summary>
        public Ordinal WeekIndex { get; set; }

        /// <summary>
        /// Day of the month, from 1.
        /// </summary>
        public int DayOfMonth { get; set; } = 1;

        /// <summary>
        /// Month, from 0 for January (the index in DateTimeFormatInfo.MonthNames).
        /// </summary>
        public int MonthIndex { get; set; }

        /// <summary>
        /// Reads the text as the client's RecurenceOptions.FromString does: null or blank text
        /// gives the defaults (every day), fewer than six fields throw IndexOutOfRangeException and
        /// a field that is not an integer throws FormatException.
        /// </summary>
        public static RecurenceOptions FromString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return new RecurenceOptions();
            }

            var parts = value.Split('|');
            return new RecurenceOptions
            {
                GeneratorType = (RecurenceGeneratorType)Parse(parts[0]),
                Interval = Parse(parts[1]),
                DaysOfWeek = (Day)Parse(parts[2]),
                WeekIndex = (Ordinal)Parse(parts[3]),
                DayOfMonth = Parse(parts[4]),
                MonthIndex = Parse(parts[5])
            };
        }

        private static int Parse(string part)
        {
            return int.Parse(part, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
