using Bravinex.Communicator.Client2.ViewModel.Calendars;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    /// <summary>
    /// One day column of the week and day schedules; its DataContext is a DayScheduleViewModel.
    /// </summary>
    public partial class DayScheduleControl : UserControl
    {
        public DayScheduleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A double click on free time asks for a new appointment at that row; a double click on
        /// an appointment is left to the appointment's own binding.
        /// </summary>
        private void lstAppointments_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is DayScheduleViewModel day && (e.OriginalSource as FrameworkElement)?.DataContext == day)
            {
                day.OnDoubleClickedOnEmptyTimePocket(e.GetPosition(lstAppointments).Y);
            }
        }
    }
}
