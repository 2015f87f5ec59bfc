using Bravinex.Communicator.Client2.ViewModel.Calendars;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    /// <summary>
    /// Week and day schedule: a time column beside one DayScheduleControl per day. Its
    /// DataContext is a MultiDayScheduleViewModel, whose view actions it supplies.
    /// </summary>
    public partial class MultiDayScheduleControl : UserControl
    {
        public MultiDayScheduleControl()
        {
            InitializeComponent();
            DataContextChanged += MultiDayScheduleControl_DataContextChanged;
        }

        private void MultiDayScheduleControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is MultiDayScheduleViewModel viewModel)
            {
                // Reset calls these whenever the shown range moves; this view does not animate.
                viewModel.AnimateLeft = () => { };
                viewModel.AnimateRight = () => { };
                viewModel.CenterCalendar = CenterCalendar;
            }
        }

        /// <summary>
        /// Scrolls the current time line to the middle when today is shown, otherwise to the
        /// start of the working hours.
        /// </summary>
        private void CenterCalendar()
        {
            var timeList = (DataContext as MultiDayScheduleViewModel)?.TimeList;
            if (timeList == null)
            {
                return;
            }

            double offset;
            if (timeList.TimeLineVisible)
            {
                offset = timeList.CurrentTime - scroll.ViewportHeight / 2;
            }
            else
            {
                int firstWorkingSlot = timeList.Spans.Cast<TimeSpanVM>().ToList().FindIndex(s => s.IsWorkingTime);
                offset = Math.Max(0, firstWorkingSlot) * ScheduleGrid.RowHeight;
            }

            scroll.ScrollToVerticalOffset(Math.Max(0, offset));
        }
    }
}
