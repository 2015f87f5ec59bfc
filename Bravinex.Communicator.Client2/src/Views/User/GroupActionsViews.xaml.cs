using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    /// <summary>
    /// Buttons for a chosen group of users, shown in RightMenuRegion next to SelectedUsersView.
    /// Has no view model: the buttons run the global commands that SelectedUsersVM registers.
    /// </summary>
    public partial class GroupActionsViews : UserControl
    {
        public GroupActionsViews()
        {
            this.InitializeComponent();
        }
    }
}
