using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Controls
{
    /// <summary>
    /// Edits the server address on the login screen (LoginVM.EditServerAddress).
    /// </summary>
    public partial class ServerAddressEditDialog : UserControl
    {
        public ServerAddressEditDialog()
        {
            InitializeComponent();
            this.Loaded += (s, e) => Addr.Focus();
        }
    }
}
