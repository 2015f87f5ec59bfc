using System;
using System.Collections.Generic;
using System.Linq;
using Bravinex.Communicator.Client2.ViewModel.Calendars.Controls;
using Prism.Events;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// The twelve months of one year, each as a month grid; a day chosen in any of them is reported
    /// through DateSelected.
    /// </summary>
    public class YearScheduleViewModel : ScheduleViewModel
    {
        public YearScheduleViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            Date = DateTime.Now;
        }

        public DateTime Date { get; private set; }

        public int Year => Date.Year;

        public List<MonthlyScheduleViewModel> Months { get; private set; }

        /// <summary>
        /// Builds the months of the date's year; the day grids carry no appointments.
        /// </summary>
        public void Reset(DateTime date)
        {
            if (Months != null)
            {
                foreach (var month in Months)
                {
                    month.DateSelected -= Month_DateSelected;
                }
            }

            Months = Enumerable.Range(1, 12).Select(m =>
            {
                var month = new MonthlyScheduleViewModel(eventAggregator);
                month.Reset(new DateTime(date.Year, m, 1));
                month.DateSelected += Month_DateSelected;
                return month;
            }).ToList();
            Date = date;

            RaisePropertyChanged(nameof(Months));
            RaisePropertyChanged(nameof(Date));
            RaisePropertyChanged(nameof(Year));
        }

        private void Month_DateSelected(object sender, DateTime date)
        {
            SelectDateCommand.Execute(date);
        }
    }
}
