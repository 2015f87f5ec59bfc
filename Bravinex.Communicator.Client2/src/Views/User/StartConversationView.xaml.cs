/*
 * View for starting a conversation, bound to a SelectUsersVM, whose group checks are copied into
 * that view model.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class StartConversationView : UserControl
    {
        public StartConversationView(SelectUsersVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        private void CheckComboBox_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            // Null items are ignored; the group's Selected flag follows the check, and the group
            // becomes SelectedGroup even when unchecked.
            if (e.Item != null)
            {
                (e.Item as SelectedGroupVM).Selected = e.IsSelected;

                (this.DataContext as SelectUsersVM).SelectedGroup = e.Item as SelectedGroupVM;
            }
        }
    }
}
