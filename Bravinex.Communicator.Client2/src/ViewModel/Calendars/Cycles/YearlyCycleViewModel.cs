/*
 * Recurrence editor for yearly cycles that forces the shared options into the yearly-at-date
 * generator and otherwise relies entirely on the CycleViewModel base.
 */
using Dates.Recurring;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Model.Calendars;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles
{
    /// <summary>
    /// Yearly editor, which only fixes the generator type.
    /// </summary>
    public class YearlyCycleViewModel : CycleViewModel
    {
        public YearlyCycleViewModel(RecurenceOptions recurenceOptions) : base(recurenceOptions)
        {
            // The base constructor has already run at this point, so it saw the caller's original
            // generator type before this line overwrites it.
            recurenceOptions.GeneratorType = RecurenceGeneratorType.YearlyAtDate;
        }
    }
}
