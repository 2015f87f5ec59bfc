using Bravinex.Communicator.Common.SharedModel;
using Dates.Recurring;
using System;
using System.Collections.Generic;

namespace Bravinex.Communicator.Server.Model.Calendars.OccurenceGenerators
{
    /// <summary>
    /// Lists the days of a recurring series. The series runs through the days of its validity
    /// period, and its intervals count days, weeks (from Monday), months or years from the one
    /// holding the validity's first day, so "every 2 months on the 5th" from 10 January is 5 March,
    /// 5 May and so on. Months or years without the wanted day (a 31st, 29 February) are skipped
    /// but still counted by the interval.
    /// </summary>
    public class OccurenceGenerator
    {
        private readonly TimePeriod validity;
        private readonly RecurenceOptions options;

        /// <summary>
        /// Throws ArgumentException when the options the generator type uses are out of range: an
        /// interval below 1, a day of the month outside 1-31, a month index outside 0-11, an
        /// unknown week index or generator type. Options the type does not use are not checked.
        /// </summary>
        public OccurenceGenerator(TimePeriod validity, RecurenceOptions options)
        {
            this.validity = validity ?? throw new ArgumentNullException(nameof(validity));
            this.options = options ?? throw new ArgumentNullException(nameof(options));
            Validate(options);
        }

        /// <summary>
        /// The days of the series that lie in the given period too, in order and computed only as
        /// they are read. Index counts from the series' first day, also when the period starts
        /// later.
        /// </summary>
        public IEnumerable<Occurence> GetOccurences(TimePeriod period)
        {
            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }

            return Generate(period);
        }

        private IEnumerable<Occurence> Generate(TimePeriod period)
        {
            if (validity.IsEmpty || period.IsEmpty)
            {
                yield break;
            }

            var end = validity.End < period.End ? validity.End : period.End;
            var index = 0;
            for (var day = validity.Start.Date; day < end; day = day.AddDays(1))
            {
                if (Matches(day))
                {
                    if (period.TouchesDay(day))
                    {
                        yield return new Occurence(day, index);
                    }

                    index++;
                }

                if (day == DateTime.MaxValue.Date)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Whether the rule falls on the day; the validity period is checked by the caller.
        /// </summary>
        private bool Matches(DateTime day)
        {
            var first = validity.Start.Date;
            var interval = options.Interval;
            switch (options.GeneratorType)
            {
                case RecurenceGeneratorType.DailyInterval:
                    return (day - first).Days % interval == 0;
                case RecurenceGeneratorType.DailyWorkdays:
                    return day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday;
                case RecurenceGeneratorType.Weekly:
                    return IsOneOfDays(day) && ((WeekStart(day) - WeekStart(first)).Days / 7) % interval == 0;
                case RecurenceGeneratorType.MonthlyInterval:
                    return day.Day == options.DayOfMonth && MonthsBetween(first, day) % interval == 0;
                case RecurenceGeneratorType.MonthlyAtDay:
                    return IsOneOfDays(day) && IsInOrdinalWeek(day) && MonthsBetween(first, day) % interval == 0;
                case RecurenceGeneratorType.YearlyAtDate:
                    return day.Month == options.MonthIndex + 1 && day.Day == options.DayOfMonth
                        && (day.Year - first.Year) % interval == 0;
                case RecurenceGeneratorType.YearlyAtDay:
                    return day.Month == options.MonthIndex + 1 && IsOneOfDays(day) && IsInOrdinalWeek(day)
                        && (day.Year - first.Year) % interval == 0;
                default:
                    return false;
            }
        }

        private bool IsOneOfDays(DateTime day)
        {
            // Day has Monday as 1 up to Sunday as 64; DayOfWeek has Sunday as 0.
            var flag = (Day)(1 << (((int)day.DayOfWeek + 6) % 7));
            return (options.DaysOfWeek & flag) != 0;
        }

        /// <summary>
        /// First to Fourth take the days 1-7, 8-14, 15-21 and 22-28 of the month, each of which
        /// holds every weekday once; Last takes the month's last seven days.
        /// </summary>
        private bool IsInOrdinalWeek(DateTime day)
        {
            if (options.WeekIndex == Ordinal.Last)
            {
                return day.Day > DateTime.DaysInMonth(day.Year, day.Month) - 7;
            }

            return (day.Day - 1) / 7 == WeekNumber(options.WeekIndex);
        }

        private static int WeekNumber(Ordinal ordinal)
        {
            switch (ordinal)
            {
                case Ordinal.First:
                    return 0;
                case Ordinal.Second:
                    return 1;
                case Ordinal.Third:
                    return 2;
                case Ordinal.Fourth:
                    return 3;
                default:
                    return -1;
            }
        }

        private static DateTime WeekStart(DateTime day)
        {
            return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        }

        private static int MonthsBetween(DateTime from, DateTime to)
        {
            return (to.Year - from.Year) * 12 + to.Month - from.Month;
        }

        private static void Validate(RecurenceOptions options)
        {
            var type = options.GeneratorType;
            if (!Enum.IsDefined(typeof(RecurenceGeneratorType), type))
            {
                throw new ArgumentException($"Unknown recurrence generator type {(int)type}.", nameof(options));
            }

            if (type != RecurenceGeneratorType.DailyWorkdays && options.Interval < 1)
            {
                throw new ArgumentException($"Recurrence interval {options.Interval} is below 1.", nameof(options));
            }

            if ((type == RecurenceGeneratorType.MonthlyInterval || type == RecurenceGeneratorType.YearlyAtDate)
                && (options.DayOfMonth < 1 || options.DayOfMonth > 31))
            {
                throw new ArgumentException($"Day of month {options.DayOfMonth} is outside 1-31.", nameof(options));
            }

            if ((type == RecurenceGeneratorType.YearlyAtDate || type == RecurenceGeneratorType.YearlyAtDay)
                && (options.MonthIndex < 0 || options.MonthIndex > 11))
            {
                throw new ArgumentException($"Month index {options.MonthIndex} is outside 0-11.", nameof(options));
            }

            if ((type == RecurenceGeneratorType.MonthlyAtDay || type == RecurenceGeneratorType.YearlyAtDay)
                && !Enum.IsDefined(typeof(Ordinal), options.WeekIndex))
            {
                throw new ArgumentException($"Unknown week index {(int)options.WeekIndex}.", nameof(options));
            }
        }
    }
}
