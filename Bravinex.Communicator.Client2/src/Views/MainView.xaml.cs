using Bravinex.Communicator.Client2.ViewModel;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views
{
    /// <summary>
    /// The screen after login; its regions hold the menu, the lists and the details.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView(MainViewModel vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
