/*
 * Represents one day column header: its date, the upper-cased abbreviated weekday name in the
 * current culture, that name's first letter, the day of the month, and a selection flag that
 * raises change notifications.
 */
using Prism.Mvvm;
using System;
using System.Globalization;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class DayHeaderViewModel : BindableBase
    {
        public DateTime Time { get; }

        public string Name { get; set; }
        public string NameShort { get; }
        public int Day => Time.Day;

        private bool isSelected;

        public bool IsSelected { get => isSelected; set => SetProperty(ref isSelected, value); }

        public DayHeaderViewModel(DateTime date)
        {
            Time = date;
            Name = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(date.DayOfWeek).ToUpper();
            NameShort = Name.First().ToString();
        }
    }
}
