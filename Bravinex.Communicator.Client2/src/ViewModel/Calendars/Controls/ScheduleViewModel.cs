/*
 * Base for calendar schedule views: SelectDateCommand turns a chosen date into a DateSelected
 * event for whoever listens.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Controls
{
    public abstract class ScheduleViewModel : BindableBase
    {
        protected IEventAggregator eventAggregator;

        public DelegateCommand<DateTime?> SelectDateCommand { get; }

        public ScheduleViewModel(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            SelectDateCommand = new DelegateCommand<DateTime?>(SelectedDate);
        }

        /// <summary>
        /// The command parameter must not be null, because reading Value on a null date throws
        /// InvalidOperationException.
        /// </summary>
        private void SelectedDate(DateTime? date)
        {
            DateSelected?.Invoke(this, date.Value);
        }

        public event EventHandler<DateTime> DateSelected;
    }
}
