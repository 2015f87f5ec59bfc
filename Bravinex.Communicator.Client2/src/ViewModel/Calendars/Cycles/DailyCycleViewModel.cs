/*
 * Daily recurrence editor. The constructor reads the incoming generator type to choose between the
 * workdays option and the interval option, then resets the type to DailyInterval. GetFormat writes
 * the real type back from WorkDaysOption just before formatting.
 */
using Dates.Recurring;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Model.Calendars;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles
{
    public class DailyCycleViewModel : CycleViewModel
    {
        private bool workDaysOption;
        private bool intervalOption = true;

        public DailyCycleViewModel(RecurenceOptions recurenceOptions) : base(recurenceOptions)
        {
            WorkDaysOption = recurenceOptions.GeneratorType == RecurenceGeneratorType.DailyWorkdays;
            // The two flags are independent fields; nothing here keeps them opposite, and
            // GetFormat reads only WorkDaysOption.
            IntervalOption = !WorkDaysOption;

            recurenceOptions.GeneratorType = RecurenceGeneratorType.DailyInterval;
        }

        public bool WorkDaysOption
        {
            get
            {
                return workDaysOption;
            }
            set
            {
                workDaysOption = value;
                RaisePropertyChanged(nameof(WorkDaysOption));
            }
        }

        public bool IntervalOption
        {
            get
            {
                return intervalOption;
            }
            set
            {
                intervalOption = value;
                RaisePropertyChanged(nameof(IntervalOption));
            }
        }

        public override string GetFormat()
        {
            if (WorkDaysOption)
            {
                recurenceOptions.GeneratorType = RecurenceGeneratorType.DailyWorkdays;
                // Workdays mode overwrites any earlier day selection with Monday to Friday, and it
                // does so through the property so bindings are notified.
                DaysOfWeek = Day.Monday |
                                Day.Tuesday |
                                Day.Wednesday |
                                Day.Thursday |
                                Day.Friday;
            }
            else
            {
                recurenceOptions.GeneratorType = RecurenceGeneratorType.DailyInterval;
            }

          
            return base.GetFormat();
        }
    }
}
