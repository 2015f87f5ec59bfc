using Bravinex.Communicator.Client2.ViewModel.Calendars;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class CalendarPage : UserControl
    {
        /// <summary>
        /// The page view model is injected as the binding context; it loads the calendar named by
        /// the calendarId navigation parameter.
        /// </summary>
        public CalendarPage(CalendarPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
