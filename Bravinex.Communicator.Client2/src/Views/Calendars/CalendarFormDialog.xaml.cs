using Bravinex.Communicator.Client2.ViewModel.Calendars;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class CalendarFormDialog : UserControl
    {
        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings find it while the XAML
        /// loads.
        /// </summary>
        public CalendarFormDialog(UpdateCalendarViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
