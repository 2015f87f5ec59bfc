/*
 * Pairs a label with an Ordinal for the week-of-month picker; the labels are fixed strings and are
 * not localized like the day names.
 */
using Dates.Recurring;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles
{
    public class SelectedWeekViewModel
    {
        public SelectedWeekViewModel(string name, Ordinal index)
        {
            this.Name = name;
            this.Index = index;
        }

        public string Name { get; set; }
        public Ordinal Index { get; set; }

        public static IEnumerable<SelectedWeekViewModel> GetAll()
        {
            yield return new SelectedWeekViewModel("1", Ordinal.First);
            yield return new SelectedWeekViewModel("2", Ordinal.Second);
            yield return new SelectedWeekViewModel("3", Ordinal.Third);
            yield return new SelectedWeekViewModel("4", Ordinal.Fourth);
            yield return new SelectedWeekViewModel("Last", Ordinal.Last);
        }
    }
}
