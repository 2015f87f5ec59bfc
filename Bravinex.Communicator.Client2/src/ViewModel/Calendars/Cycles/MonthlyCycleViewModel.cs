/*
 * Monthly recurrence editor. The constructor picks DaysOption when the incoming type is
 * MonthlyAtDay and then resets the type to MonthlyInterval. GetFormat sets the type again from the
 * options just before formatting.
 */
using Dates.Recurring;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Model.Calendars;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles
{
    public class MonthlyCycleViewModel : CycleViewModel
    {
        public MonthlyCycleViewModel(RecurenceOptions recurenceOptions) : base(recurenceOptions)
        {
            DaysOption = recurenceOptions.GeneratorType == RecurenceGeneratorType.MonthlyAtDay;
            // Nothing else keeps IntervalOption and DaysOption opposite; GetFormat decides from
            // IntervalOption alone.
            IntervalOption = !DaysOption;

            recurenceOptions.GeneratorType = RecurenceGeneratorType.MonthlyInterval;
        }

        private bool daysOption;

        private bool intervalOption = true;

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

        public bool DaysOption
        {
            get
            {
                return daysOption;
            }
            set
            {
                daysOption = value;
                RaisePropertyChanged(nameof(DaysOption));
            }
        }

        public override string GetFormat()
        {
            // If IntervalOption is false, MonthlyAtDay is used even when DaysOption is also false.
            if (IntervalOption)
            {
                recurenceOptions.GeneratorType = RecurenceGeneratorType.MonthlyInterval;
            }
            else
            {
                recurenceOptions.GeneratorType = RecurenceGeneratorType.MonthlyAtDay;
            }

            return base.GetFormat();
        }
    }
}
