/*
 * User details control, taking the UserDetailsVM passed in as its DataContext after
 * InitializeComponent.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class UserView : UserControl
    {
        public UserView(UserDetailsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
