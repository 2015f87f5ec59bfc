/*
 * Dialog for picking users, bound to a SelectUsersConfirmationVM. Once loaded it focuses the
 * filter box with the caret after any existing text, and group checks are copied into the view
 * model.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class SelectUsersDialog : UserControl
    {
        public SelectUsersDialog(SelectUsersConfirmationVM model)
        {
            InitializeComponent();

            DataContext = model;

            this.Loaded += (a, b) =>
            {
                Filter.Focus();
                Filter.CaretIndex = Filter.Text.Length;
            };
        }

        private void CheckComboBox_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            // A null item is ignored; otherwise the group's Selected flag follows the check, and
            // the group becomes SelectedGroup even when it was just unchecked.
            if (e.Item != null)
            {
                (e.Item as SelectedGroupVM).Selected = e.IsSelected;

                (this.DataContext as SelectUsersConfirmationVM).SelectedGroup = e.Item as SelectedGroupVM;
            }
        }
    }
}
