using System.Globalization;
using System.Resources;
using Bravinex.Communicator.Common.SharedModel;
using Dates.Recurring;
using System.Windows;

namespace Bravinex.Communicator.Infrastructure.Model.Calendars
{
    /// <summary>
    /// Model for passing information about reucrrence
    /// </summary>
    public class RecurenceOptions
    {
        /// <summary>
        /// Generator type
        /// </summary>
        public RecurenceGeneratorType GeneratorType { get; set; }

        /// <summary>
        /// Interval of rest of weeks. Monthly generator expects number defining the interval in months
        /// </summary>
        public int Interval { get; set; } = 1;

        /// <summary>
        /// Week days. This properties is expected to be combination of flags using | operator 
        /// </summary>
        public Day DaysOfWeek { get; set; }

        /// <summary>
        /// Index of the week. Works only with the monthly generator.
        /// </summary>
        public Ordinal WeekIndex { get; set; }

        /// <summary>
        /// Day of the month. Workds only with the montly generator.
        /// </summary>
        public int DayOfMonth { get; set; } = 1;

        /// <summary>
        /// Index of the month in the range of <see cref="System.Globalization.DateTimeFormatInfo.MonthNames"/>
        /// </summary>
        public int MonthIndex { get; set; }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Enums are written as their numbers; DaysOfWeek combines its flags into one integer.
            string daysOfWeek = ((int)DaysOfWeek).ToString();
            string weekIndex = ((int)WeekIndex).ToString();
            // Field order must match the indexes FromString reads. For example, Interval 2,
            // DayOfMonth 15 and MonthIndex 3 end the string with "|2|...|15|3".
            return $"{(int)GeneratorType}|{Interval}|{daysOfWeek}|{weekIndex}|{DayOfMonth}|{MonthIndex}";
        }

        /// <summary>
        /// See <see cref="ToString"/>
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static public RecurenceOptions FromString(string value)
        {
            // Null, empty or whitespace input gives defaults: Interval 1, DayOfMonth 1, every
            // other field zero.
            if (string.IsNullOrWhiteSpace(value))
            {
                return new RecurenceOptions();
            }

            // Fewer than six parts throws IndexOutOfRangeException, and a non-numeric part throws
            // FormatException. The enum casts accept any integer.
            var parts = value.Split('|');
            return new RecurenceOptions
            {
                GeneratorType = (RecurenceGeneratorType)int.Parse(parts[0]),
                Interval = int.Parse(parts[1]),
                DaysOfWeek = (Day)int.Parse(parts[2]),
                WeekIndex = (Ordinal)int.Parse(parts[3]),
                DayOfMonth = int.Parse(parts[4]),
                MonthIndex = int.Parse(parts[5])
            };
        }

        /// <summary>
        /// Makes the options user readable
        /// </summary>
        public string UserReadableString {
            get {
                // A generator type with no case here yields an empty string.
                switch (GeneratorType)
                {
                    case RecurenceGeneratorType.DailyInterval:
                        // Arguments fill the resource's {0}, {1}... placeholders in this order;
                        // enum arguments appear as their ToString text.
                        return FormatResource("RepeatEveryXDays",Interval);
                    case RecurenceGeneratorType.DailyWorkdays:
                        return FormatResource("RepeatEveryWorkday");
                    case RecurenceGeneratorType.Weekly:
                        return FormatResource("RepeatEveryWeek",Interval,DaysOfWeek);
                    case RecurenceGeneratorType.MonthlyInterval:
                        return FormatResource("RepeatEveryDayOfMonth", DayOfMonth, Interval);
                    case RecurenceGeneratorType.MonthlyAtDay:
                        return FormatResource("RepeatDayOfMonth",WeekIndex,DaysOfWeek,Interval);
                    default:
                        return "";
                }
            }
        }
        static internal string FormatResource( string key, params object[] par)
        {
            // Needs a running WPF Application, and a key missing from its resources gives null, so
            // ToString throws NullReferenceException.
            return string.Format(Application.Current.Resources[key].ToString(), par);
        }


    }
}
