/*
 * User actions control, taking the UserActionsVM passed in as its DataContext after
 * InitializeComponent.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class UserActionsView : UserControl
    {
        public UserActionsView(UserActionsVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
