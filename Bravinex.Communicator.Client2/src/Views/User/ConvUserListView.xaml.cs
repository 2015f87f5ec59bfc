/*
 * Conversation user list control, taking the ConvUserListVM passed in as its DataContext after
 * InitializeComponent.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class ConvUserListView : UserControl
    {
        public ConvUserListView(ConvUserListVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
