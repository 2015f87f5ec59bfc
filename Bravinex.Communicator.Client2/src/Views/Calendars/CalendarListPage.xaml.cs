using Bravinex.Communicator.Client2.ViewModel.Calendars;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class CalendarListPage : UserControl
    {
        /// <summary>
        /// The calendar list view model is injected as the binding context; it loads the
        /// calendars when the page is navigated to.
        /// </summary>
        public CalendarListPage(CalendarListViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
