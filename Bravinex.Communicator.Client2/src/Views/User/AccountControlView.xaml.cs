/*
 * Account control that takes the AccountControlVM passed in as its DataContext, set right after
 * InitializeComponent.
 */
using Bravinex.Communicator.Client2.ViewModel.Controls;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class AccountControlView : UserControl
    {
        public AccountControlView(AccountControlVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
