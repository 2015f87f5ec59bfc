/*
 * Edits one RecurenceOptions object through bindable properties. Each setter writes straight into
 * the options and raises change notification for its own name only. RefreshCommand recomputes
 * CurrentFormat through the virtual GetFormat, which subclasses override to set the generator type
 * and related fields before this class turns the options into text. CurrentFormat changes only
 * when that command runs, not when a property is set.
 */
using Dates.Recurring;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles
{
    public class CycleViewModel : BindableBase
    {
        protected RecurenceOptions recurenceOptions;
        private string currentFormat;

        public CycleViewModel(RecurenceOptions recurenceOptions)
        {
            this.recurenceOptions = recurenceOptions;
            // SelectedDaysOfWeek starts empty; only the weekly subclass fills it, picking items
            // from AvalaibleDaysOfWeek.
            SelectedDaysOfWeek = new ObservableCollection<SelectedDayViewModel>();
            // Both available lists are materialized once here, so later selections point at these
            // exact instances.
            AvalaibleDaysOfWeek = new ObservableCollection<SelectedDayViewModel>(SelectedDayViewModel.GetAll());
            AvalaibleWeeks = new ObservableCollection<SelectedWeekViewModel>(SelectedWeekViewModel.GetAll());
            RefreshCommand = new DelegateCommand(RefreshExecute);
        }

        private void RefreshExecute()
        {
            CurrentFormat = GetFormat();
        }

        public ObservableCollection<SelectedDayViewModel> AvalaibleDaysOfWeek { get; private set; }
        public ObservableCollection<SelectedDayViewModel> SelectedDaysOfWeek { get; private set; }
        public ObservableCollection<SelectedWeekViewModel> AvalaibleWeeks { get; set; }
        public DelegateCommand RefreshCommand { get; set; }

        /// <summary>
        /// Reads and writes the same WeekIndex as the WeekIndex property, but a change through
        /// either one notifies only its own name, so bindings on the other stay stale.
        /// </summary>
        public Ordinal SelectedWeek
        {
            get
            {
                return recurenceOptions.WeekIndex;
            }
            set
            {
                recurenceOptions.WeekIndex = value;
                RaisePropertyChanged(nameof(SelectedWeek));
            }
        }

        /// <summary>
        /// Shares recurenceOptions.DaysOfWeek with the DaysOfWeek property; as with SelectedWeek,
        /// each one raises a notification only under its own name.
        /// </summary>
        public Day SelectedDayOfWeek
        {
            get
            {
                return recurenceOptions.DaysOfWeek;
            }
            set
            {
                recurenceOptions.DaysOfWeek = value;
                RaisePropertyChanged(nameof(SelectedDayOfWeek));
            }
        }

        public int Interval
        {
            get
            {
                return recurenceOptions.Interval;
            }
            set
            {
                recurenceOptions.Interval = value;
                RaisePropertyChanged(nameof(Interval));
            }
        }

        public Day DaysOfWeek
        {
            get
            {
                return recurenceOptions.DaysOfWeek;
            }
            set
            {
                recurenceOptions.DaysOfWeek = value;
                RaisePropertyChanged(nameof(DaysOfWeek));
            }
        }

        public Ordinal WeekIndex
        {
            get
            {
                return recurenceOptions.WeekIndex;
            }
            set
            {
                recurenceOptions.WeekIndex = value;
                RaisePropertyChanged(nameof(WeekIndex));
            }
        }

        public int DayOfMonth
        {
            get
            {
                return recurenceOptions.DayOfMonth;
            }
            set
            {
                recurenceOptions.DayOfMonth = value;
                RaisePropertyChanged(nameof(DayOfMonth));
            }
        }

        public int MonthIndex
        {
            get
            {
                return recurenceOptions.MonthIndex;
            }
            set
            {
                recurenceOptions.MonthIndex = value;
                RaisePropertyChanged(nameof(MonthIndex));
            }
        }

        public string CurrentFormat
        {
            get
            {
                return currentFormat;
            }
            set
            {
                currentFormat = value;
                RaisePropertyChanged(nameof(CurrentFormat));
            }
        }

        /// <summary>
        /// Overrides make their changes to recurenceOptions before calling this, so the text
        /// reflects them.
        /// </summary>
        public virtual string GetFormat()
        {
            return recurenceOptions.ToString();
        }
    }
}
