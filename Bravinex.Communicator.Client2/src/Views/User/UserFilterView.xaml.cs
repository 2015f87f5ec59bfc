/*
 * User filter control, taking the UserFilterVM passed in as its DataContext after
 * InitializeComponent.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class UserFilterView : UserControl
    {
        public UserFilterView(UserFilterVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
