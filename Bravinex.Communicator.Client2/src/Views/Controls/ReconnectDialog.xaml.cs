using Bravinex.Communicator.Client2.ViewModel.Controls;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Controls
{
    /// <summary>
    /// Shown in the main region while the client reconnects; the user may give up and log out.
    /// </summary>
    public partial class ReconnectDialog : UserControl
    {
        public ReconnectDialog(ReconnectDialogVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
