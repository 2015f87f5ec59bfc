/*
 * Selected users control, taking the SelectedUsersVM passed in as its DataContext after
 * InitializeComponent.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class SelectedUsersView : UserControl
    {
        public SelectedUsersView(SelectedUsersVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
