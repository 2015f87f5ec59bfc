using Bravinex.Communicator.Client2.ViewModel.Users;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Bravinex.Communicator.Client2.Views.User
{
    /// <summary>
    /// The contact list of SubRegion ("UserListView?filter=..."). The list's selection is kept in
    /// the view model's SelectedUsers and handed to SelectItemsCommand, which shows the chosen user
    /// or users in RightRegion.
    /// </summary>
    public partial class UserListView : UserControl
    {
        private readonly ContactListVM vm;

        /// <summary>
        /// Set while the list and SelectedUsers are being made equal, so neither change is taken for
        /// a new choice of the user.
        /// </summary>
        private bool syncing;

        private bool selectionPending;

        public UserListView(ContactListVM vm)
        {
            InitializeComponent();
            this.vm = vm;
            this.DataContext = vm;

            // SelectGroupCommand refills SelectedUsers with a whole group; the list follows it.
            this.vm.SelectedUsers.CollectionChanged += this.OnSelectedUsersChanged;
        }

        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.syncing)
                return;

            this.syncing = true;
            this.vm.SelectedUsers.Clear();
            foreach (UserVM user in this.UserList.SelectedItems)
                this.vm.SelectedUsers.Add(user);
            this.syncing = false;

            this.vm.SelectItemsCommand.Execute(this.UserList.SelectedItems);
        }

        private void UserTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.vm.SelectItemsCommand.Execute(this.UserTree.SelectedItem);
        }

        /// <summary>
        /// The group is added one user at a time, so the list is updated once, after the refill.
        /// </summary>
        private void OnSelectedUsersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.syncing || this.selectionPending)
                return;

            this.selectionPending = true;
            this.Dispatcher.BeginInvoke(new Action(this.SelectUsersInList), DispatcherPriority.Background);
        }

        private void SelectUsersInList()
        {
            this.selectionPending = false;

            this.syncing = true;
            this.UserList.SelectedItems.Clear();
            foreach (var user in this.vm.SelectedUsers)
            {
                // Users hidden by the filter are not in the list and cannot be selected in it.
                if (this.UserList.Items.Contains(user))
                    this.UserList.SelectedItems.Add(user);
            }
            this.syncing = false;

            this.vm.SelectItemsCommand.Execute(this.UserList.SelectedItems);
        }
    }
}
