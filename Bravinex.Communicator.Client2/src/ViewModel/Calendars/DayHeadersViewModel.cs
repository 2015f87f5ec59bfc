/*
 * Builds one header per day of a date range and lets callers highlight either the header for one
 * date or every header falling on one weekday. The week-based factory takes its range from
 * CalendarHelper.GetWeekSpan. SelectedDate is a separate bindable value that neither selection
 * method updates.
 */
using Bravinex.Communicator.Common.Tools;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class DayHeadersViewModel : BindableBase
    {
        public List<DayHeaderViewModel> DayHeaders { get; set; }

        public bool DisplayDayNumbers { get; }

        private DateTime selectedDate;

        public DateTime SelectedDate
        {
            get => selectedDate;
            set => SetProperty(ref selectedDate, value);
        }

        /// <summary>
        /// Compares date parts only, so the time of day is ignored; a date outside the range clears
        /// every header.
        /// </summary>
        public void SelecteDate(DateTime date)
        {
            foreach (DayHeaderViewModel vm in DayHeaders)
            {
                if (vm.Time.Date == date.Date)
                {
                    vm.IsSelected = true;
                }
                else
                {
                    vm.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Matches by weekday, so a range longer than a week marks one header for each matching
        /// week.
        /// </summary>
        public void SelecteDay(DayOfWeek day)
        {
            foreach (DayHeaderViewModel vm in DayHeaders)
            {
                if (vm.Time.DayOfWeek == day)
                {
                    vm.IsSelected = true;
                }
                else
                {
                    vm.IsSelected = false;
                }
            }
        }
        /// <summary>
        /// Builds the headers through the single-argument constructor; without this overload,
        /// DisplayDayNumbers stays false.
        /// </summary>
        public DayHeadersViewModel(DateTimeRange range, bool displayDayNumbers) : this(range)
        {
            DisplayDayNumbers = displayDayNumbers;
        }

        public DayHeadersViewModel(Common.Tools.DateTimeRange range)
        {
            var headers = range.EnumerateDays().Select(day => new DayHeaderViewModel(day)).ToList();
            DayHeaders = new List<DayHeaderViewModel>(headers);
        }

        public static DayHeadersViewModel ForWeek(DateTime time) => new DayHeadersViewModel(CalendarHelper.GetWeekSpan(time));
    }
}
