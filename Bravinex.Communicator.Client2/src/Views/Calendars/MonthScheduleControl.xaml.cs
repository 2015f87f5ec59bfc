using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class MonthScheduleControl : UserControl
    {
        /// <summary>
        /// Sets no DataContext; the page hands it the month schedule view model.
        /// </summary>
        public MonthScheduleControl()
        {
            InitializeComponent();
        }
    }
}
