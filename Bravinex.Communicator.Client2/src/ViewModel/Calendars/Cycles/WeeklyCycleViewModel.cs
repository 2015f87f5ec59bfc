/*
 * Weekly recurrence editor that maps a list of selected days to and from the DaysOfWeek flags.
 */
using Dates.Recurring;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using System;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles
{
    public class WeeklyCycleViewModel : CycleViewModel
    {
        public WeeklyCycleViewModel(RecurenceOptions recurenceOptions) : base(recurenceOptions)
        {
            recurenceOptions.GeneratorType = RecurenceGeneratorType.Weekly;

            SelectedDaysOfWeek.Clear();
            // Selects every available day whose flag is set in the incoming options.
            foreach (SelectedDayViewModel vm in AvalaibleDaysOfWeek.Where(c => recurenceOptions.DaysOfWeek.HasFlag(c.Index)).ToList())
            {
                SelectedDaysOfWeek.Add(vm);
            }
        }

        public override string GetFormat()
        {
            // Summing the flag values acts as a bitwise OR only while no day appears twice in
            // SelectedDaysOfWeek.
            DaysOfWeek = (Day)SelectedDaysOfWeek.Sum(d => (int)d.Index);
            return base.GetFormat();
        }
    }
}
