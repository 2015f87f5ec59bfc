/*
 * Backs a dialog that edits an appointment's recurrence. The constructor that takes a cycle picks
 * one of four editor indices from the cycle's generator type, and setting SelectedEditor builds
 * the matching daily, weekly, monthly or yearly editor over the cycle's RecurenceOptions. Save has
 * the editor run GetFormat, stores the options' string form in the cycle and reports true through
 * ResultReturned. Remove disables the dialog and reports false. The date properties read and write
 * the cycle directly.
 */
namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    using Calendars.Cycles;
    using Common.SharedModel;
    using Infrastructure.MVVM;
    using Infrastructure.Model.Calendars;
    using Prism.Commands;
    using Prism.Mvvm;
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;

    public class CreateAppointmentCycleViewModel: BindableBase ,IResultWindow
    {
        private readonly AppointmentCycle cycle;
        private bool isEnabled;
        private CycleViewModel cycleEdit;
        private int selectedEditor;
        /// <summary>
        /// Raised with true by save and with false by remove.
        /// </summary>
        public event EventHandler<object> ResultReturned;

        /// <summary>
        /// Sets up the commands and editor names; cycle is assigned only by the constructor below,
        /// which chains here first.
        /// </summary>
        public CreateAppointmentCycleViewModel()
        {
            this.isEnabled = true;
            SaveCommand = new DelegateCommand(SaveExecute);
            RemoveCycleCommand = new DelegateCommand(RemoveCycle);
            AvalaibleEditors = new ObservableCollection<string>
            {
                Application.Current.Resources["Day"].ToString(),
                Application.Current.Resources["Week"].ToString(),
                Application.Current.Resources["Month"].ToString()
            };
        }

        private void RemoveCycle()
        {
            IsEnabled = false;
            ResultReturned?.Invoke(this, false);
        }

        private void SaveExecute()
        {
            // The editor's GetFormat runs before the options are turned into the string stored in
            // Cycle.
            cycleEdit.GetFormat();
            cycle.Cycle = cycle.RecurenceOptions.ToString();
            
            ResultReturned?.Invoke(this, true);
        }

        public CreateAppointmentCycleViewModel(AppointmentCycle cycle)
            :this()
        {
            // A null cycle is replaced by a new AppointmentCycle, so the properties below always
            // have one to read.
            this.cycle = cycle ?? new AppointmentCycle();
            // Both daily types map to 0, weekly to 1, both monthly types to 2 and both yearly
            // types to 3, and any other type falls back to 0; assigning SelectedEditor here is
            // what creates CycleEdit.
            switch (this.cycle.RecurenceOptions.GeneratorType)
            {
                case RecurenceGeneratorType.DailyWorkdays:
                    this.SelectedEditor = 0;
                    break;
                case RecurenceGeneratorType.DailyInterval:
                    this.SelectedEditor = 0;
                    break;
                case RecurenceGeneratorType.Weekly:
                    this.SelectedEditor = 1;
                    break;
                case RecurenceGeneratorType.MonthlyAtDay:
                    this.SelectedEditor = 2;
                    break;
                case RecurenceGeneratorType.MonthlyInterval:
                    this.SelectedEditor = 2;
                    break;
                case RecurenceGeneratorType.YearlyAtDay:
                    this.SelectedEditor = 3;
                    break;
                case RecurenceGeneratorType.YearlyAtDate:
                    this.SelectedEditor = 3;
                    break;
                default:
                    this.SelectedEditor = 0;
                    break;
            }
            
        }

        /// <summary>
        /// Each date setter writes through to the cycle and raises its own change, with no check
        /// that start comes before end.
        /// </summary>
        public DateTime InclusiveStart
        {
            get => cycle.InclusiveStart;
            set
            {
                cycle.InclusiveStart = value;
                RaisePropertyChanged(nameof(this.InclusiveStart));
            }
        }

        public DateTime ExclusiveEnd
        {
            get => cycle.ExclusiveEnd;
            set
            {
                cycle.ExclusiveEnd = value;
                RaisePropertyChanged(nameof(this.ExclusiveEnd));
            }
        }

        public DateTime EventStartDate
        {
            get => cycle.EventStartDate;
            set
            {
                cycle.EventStartDate = value;
                RaisePropertyChanged(nameof(this.EventStartDate));
            }
        }

        public DateTime EventEndDate
        {
            get => cycle.EventEndDate;
            set
            {
                cycle.EventEndDate = value;
                RaisePropertyChanged(nameof(this.EventEndDate));
            }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value; 
                RaisePropertyChanged(nameof(this.IsEnabled));
            }
        }

        public CycleViewModel CycleEdit {
            get => cycleEdit;
            set
            {
                cycleEdit = value;
                RaisePropertyChanged(nameof(this.CycleEdit));
            }
        }

        /// <summary>
        /// Every assignment rebuilds the editor, even when the index is unchanged, replacing
        /// CycleEdit with a new instance.
        /// </summary>
        public int SelectedEditor {
            get => selectedEditor;
            set
            {
                selectedEditor = value;
                RaisePropertyChanged(nameof(this.SelectedEditor));
                UpdateCycleEdit();
            }
        }

        public DelegateCommand SaveCommand { get; private set; }

        public DelegateCommand RemoveCycleCommand { get; private set; }

        private void UpdateCycleEdit()
        {
            if (this.SelectedEditor != this.selectedEditor)
            {
                cycle.RecurenceOptions = new RecurenceOptions();
            }
            var options = cycle.RecurenceOptions;
            
            // Index 0 to 3 picks the daily, weekly, monthly or yearly editor; any other value
            // leaves CycleEdit as it was.
            switch (this.SelectedEditor)
            {
                case 0:
                    this.CycleEdit = new DailyCycleViewModel(options);
                    break;
                case 1:
                    this.CycleEdit = new WeeklyCycleViewModel(options);                  
                    break;
                case 2:
                    this.CycleEdit = new MonthlyCycleViewModel(options);
                    break;
                case 3:
                    this.CycleEdit = new YearlyCycleViewModel(options);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Holds the names Day, Week and Month from the application resources in that order,
        /// matching editor indices 0 to 2.
        /// </summary>
        public ObservableCollection<string> AvalaibleEditors { get; set; }

        /// <summary>
        /// The title is a fixed English string, and the dialog opens centred on its owner window.
        /// </summary>
        public string WindowsTitle => "Create cycle";

        public WindowStartupLocation StartupLocation => WindowStartupLocation.CenterOwner;
    }
}
