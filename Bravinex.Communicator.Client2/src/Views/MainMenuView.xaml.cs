/*
 * Main menu control; the MainMenuVM passed in becomes its DataContext, which its bindings read
 * from.
 */
using Bravinex.Communicator.Client2.ViewModel.Controls;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views
{
    public partial class MainMenuView : UserControl
    {
        public MainMenuView(MainMenuVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
