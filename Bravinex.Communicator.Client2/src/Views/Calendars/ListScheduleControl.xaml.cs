/*
 * Code-behind for the list schedule control; it only loads its XAML and sets no data context here.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class ListScheduleControl : UserControl
    {
        public ListScheduleControl()
        {
            InitializeComponent();
        }
    }
}
