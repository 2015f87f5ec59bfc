using Bravinex.Communicator.Client2.ViewModel.Calendars;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class ManageInvitationsDialog : UserControl
    {
        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings find it while the XAML
        /// loads. The same dialog is shown again after each details round.
        /// </summary>
        public ManageInvitationsDialog(ManageInvitationsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
