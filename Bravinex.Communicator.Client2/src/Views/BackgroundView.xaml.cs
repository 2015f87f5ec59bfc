using Bravinex.Communicator.Client2.ViewModel.Controls;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views
{
    /// <summary>
    /// Default content of the right region (also a navigation target there).
    /// </summary>
    public partial class BackgroundView : UserControl
    {
        public BackgroundView(WelcomeVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
