using Bravinex.Communicator.Client2.ViewModel.Calendars;
using Bravinex.Communicator.Client2.ViewModel.Calendars.Cycles;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class CreateAppointmentCycleDialog : UserControl
    {
        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings find it while the XAML
        /// loads.
        /// </summary>
        public CreateAppointmentCycleDialog(CreateAppointmentCycleViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Ticks the days the weekly editor starts with; SelectionChanged is unhooked meanwhile,
        /// so the editor's list is not written back while it is being read.
        /// </summary>
        private void DaysOfWeek_Loaded(object sender, RoutedEventArgs e)
        {
            var list = (ListBox)sender;
            if (list.DataContext is CycleViewModel cycle)
            {
                var selected = cycle.SelectedDaysOfWeek.ToList();
                list.SelectionChanged -= DaysOfWeek_SelectionChanged;
                list.SelectedItems.Clear();
                foreach (var day in selected)
                {
                    list.SelectedItems.Add(day);
                }
                list.SelectionChanged += DaysOfWeek_SelectionChanged;
            }
        }

        /// <summary>
        /// SelectedItems of a list box cannot be bound, so the ticked days are copied into the
        /// editor's SelectedDaysOfWeek by hand.
        /// </summary>
        private void DaysOfWeek_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox)sender).DataContext is CycleViewModel cycle)
            {
                foreach (SelectedDayViewModel day in e.RemovedItems)
                {
                    cycle.SelectedDaysOfWeek.Remove(day);
                }

                foreach (SelectedDayViewModel day in e.AddedItems)
                {
                    if (!cycle.SelectedDaysOfWeek.Contains(day))
                    {
                        cycle.SelectedDaysOfWeek.Add(day);
                    }
                }
            }
        }
    }
}
