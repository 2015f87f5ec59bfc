/*
 * Keeps one date for a calendar view and steps it backward or forward by a day, seven days, a
 * month or a year, as the current resolution chooses. Setting DateTime raises DateChanged with the
 * new value, refreshes the DateShort label and the Today command, and closes the picker.
 * Resolution starts as None, the enum's first member, which disables all three commands.
 * SetResolution must therefore be called before paging works. DisplayMode tells the bound date
 * picker whether to open on days or on months.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.Tools;
using static Bravinex.Communicator.Infrastructure.Events.CalendarEvents;
using static Bravinex.Communicator.Infrastructure.Events.ConversationEvents;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// Holds the date being paged through and steps it by the current resolution; None turns paging
    /// off.
    /// </summary>
    public class DateControlViewModel : BindableBase
    {

        public enum CalendarResolution
        {
            None,
            Day,
            Week,
            Month,
            Year
        }

        public DateControlViewModel.CalendarResolution Resolution { get; private set; }

        /// <summary>
        /// Starts at the moment of construction, time of day included; Next and Previous keep that
        /// time of day, and Date strips it.
        /// </summary>
        DateTime date = DateTime.Now;

        public event EventHandler<DateTime> DateChanged;

        public DateTime DateTime
        {
            get => date;

            set
            {
                // SetProperty returns false for an equal value, so assigning the same instant
                // raises nothing and leaves the picker as it is. A different time on the same day
                // still counts as a change.
                if (SetProperty(ref date, value))
                {
                    // Listeners get the new value before the label and the Today command are
                    // refreshed.
                    DateChanged?.Invoke(this, value);
                    RaisePropertyChanged(nameof(DateShort));
                    TodayCommand.RaiseCanExecuteChanged();
                    // Any date change closes the date picker.
                    IsPickerOpened = false;
                }
            }
        }

        /// <summary>
        /// Time of day is dropped here, so Date is midnight of the stored day.
        /// </summary>
        public DateTime Date => DateTime.Date;

        public DateControlViewModel()
        {
            PreviousCommand = new DelegateCommand(Previous, () => Resolution != CalendarResolution.None);
            NextCommand = new DelegateCommand(Next, () => Resolution != CalendarResolution.None);
            // Today is enabled only when a resolution is set and the stored day differs from the
            // current day.
            TodayCommand = new DelegateCommand(Today,
                () =>
                {
                    if (Resolution != CalendarResolution.None)
                    {
                        DateTime today = DateTime.Now;
                        // Year*400+DayOfYear gives each calendar day its own number, because
                        // DayOfYear never goes past 366; this compares days without looking at the
                        // time.
                        if (date.Year * 400 + date.DayOfYear != today.Year * 400 + today.DayOfYear) return true;
                    }
                    return false;
                });
        }

        public string DateShort
        {
            get
            {
                // With no resolution the label shows today, not the stored date.
                if (Resolution == CalendarResolution.None) return DateTime.Now.ToString("m") ?? "";
                // The Year and Month labels need only the year and month. Month uses the month
                // name of the current culture.
                if (Resolution == CalendarResolution.Year) return string.Format("{0}", date.Year);
                if (Resolution == CalendarResolution.Month) return string.Format("{0} {1}", DateTimeFormatInfo.CurrentInfo.GetMonthName(date.Month), date.Year);
                if (Resolution == CalendarResolution.Week)
                {
                    // The range comes from CalendarHelper. Its ends are shown in the culture's
                    // month-day pattern, followed by the year of the stored date rather than of
                    // either end.
                    DateTimeRange span = CalendarHelper.GetWeekSpan(date);
                    return string.Format("{0} - {1} {2}", span.From.ToString("m"), span.To.ToString("m"), date.Year);
                }
                else
                    return String.Format("{0} {1}", date.ToString("m"), date.Year);
            }
        }

        public CalendarMode DisplayMode
        {
            get
            {
                // For month and year views the picker opens on months rather than days.
                if (Resolution == CalendarResolution.Month || Resolution == CalendarResolution.Year) return CalendarMode.Year;
                return CalendarMode.Month;
            }
        }

        private bool isPickerOpened;

        public bool IsPickerOpened { get => isPickerOpened; set => SetProperty(ref isPickerOpened, value); }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand PreviousCommand { get; }
        public DelegateCommand TodayCommand { get; }

        /// <summary>
        /// Only the resolution changes here; the stored date stays as it was.
        /// </summary>
        public void SetResolution(CalendarResolution resolution)
        {
            // The commands are refreshed so the buttons turn on or off with the new resolution.
            Resolution = resolution;
            RaisePropertyChanged(nameof(DateShort));
            RaisePropertyChanged(nameof(DisplayMode));
            NextCommand.RaiseCanExecuteChanged();
            PreviousCommand.RaiseCanExecuteChanged();
            TodayCommand.RaiseCanExecuteChanged();
        }

        private void Next()
        {

            // Each branch matches one resolution, so at most one step runs; None changes nothing.
            if (Resolution == CalendarResolution.Year)
                DateTime = DateTime.AddYears(1);
            // AddMonths clamps the day to the target month's length. The 31st stepped forward into
            // a 30-day month lands on the 30th, and stepping back keeps the 30th.
            if (Resolution == CalendarResolution.Month)
                DateTime = DateTime.AddMonths(1);
            if (Resolution == CalendarResolution.Week)
                DateTime = DateTime.AddDays(7);
            if (Resolution == CalendarResolution.Day)
                DateTime = DateTime.AddDays(1);
        }

        private void Previous()
        {
            if (Resolution == CalendarResolution.Year)
                DateTime = DateTime.AddYears(-1);
            if (Resolution == CalendarResolution.Month)
                DateTime = DateTime.AddMonths(-1);
            if (Resolution == CalendarResolution.Week)
                DateTime = DateTime.AddDays(-7);
            if (Resolution == CalendarResolution.Day)
                DateTime = DateTime.AddDays(-1);
        }

        /// <summary>
        /// Today sets the current instant with its time of day. The command is disabled when the
        /// stored day is already today.
        /// </summary>
        private void Today()
        {
            DateTime = DateTime.Now;
        }
    }
}
