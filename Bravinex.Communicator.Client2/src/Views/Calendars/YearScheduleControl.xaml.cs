using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class YearScheduleControl : UserControl
    {
        /// <summary>
        /// Sets no DataContext; the page hands it the year schedule view model.
        /// </summary>
        public YearScheduleControl()
        {
            InitializeComponent();
        }
    }
}
