using Bravinex.Communicator.Client2.ViewModel.Controls;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Controls
{
    /// <summary>
    /// A message the user only acknowledges.
    /// </summary>
    public partial class OkDialog : UserControl
    {
        public OkDialog(DialogVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
