/*
 * Pairs a day's display name with its Day value, for lists the user picks weekdays from.
 */
using Dates.Recurring;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles
{
    public class SelectedDayViewModel
    {
        public SelectedDayViewModel(string name, Day index)
        {
            this.Name = name;
            this.Index = index;
        }

        public string Name { get; set; }
        public Day Index { get; set; }

        /// <summary>
        /// Names come from the current culture, but the order is always Monday to Sunday. This is
        /// an iterator, so each enumeration builds new instances that are not reference-equal to
        /// those from an earlier call.
        /// </summary>
        public static IEnumerable<SelectedDayViewModel> GetAll()
        {
            yield return new SelectedDayViewModel(DateTimeFormatInfo.CurrentInfo.GetDayName(DayOfWeek.Monday), Day.Monday);
            yield return new SelectedDayViewModel(DateTimeFormatInfo.CurrentInfo.GetDayName(DayOfWeek.Tuesday), Day.Tuesday);
            yield return new SelectedDayViewModel(DateTimeFormatInfo.CurrentInfo.GetDayName(DayOfWeek.Wednesday), Day.Wednesday);
            yield return new SelectedDayViewModel(DateTimeFormatInfo.CurrentInfo.GetDayName(DayOfWeek.Thursday), Day.Thursday);
            yield return new SelectedDayViewModel(DateTimeFormatInfo.CurrentInfo.GetDayName(DayOfWeek.Friday), Day.Friday);
            yield return new SelectedDayViewModel(DateTimeFormatInfo.CurrentInfo.GetDayName(DayOfWeek.Saturday), Day.Saturday);
            yield return new SelectedDayViewModel(DateTimeFormatInfo.CurrentInfo.GetDayName(DayOfWeek.Sunday), Day.Sunday);
        }
    }
}
