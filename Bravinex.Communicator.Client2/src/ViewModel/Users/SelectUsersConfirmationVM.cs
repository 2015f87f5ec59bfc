/*
 * Backs a dialog for choosing users, either one by one or by organizational unit. The given users
 * become UserVMs through UserFactory, and the units become named groups plus an "Undefined" entry
 * for users with no unit. Checking a group sets IsSelected on its members. Each change then
 * rebuilds SelectedUsers, which drives CanSelect and whether the confirm command is enabled.
 * SearchText filters the list by display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class SelectUsersConfirmationVM: BindableBase
    {
        private bool canSelect;
        private string searchText;
        private UserService service;

        public ObservableCollection<UserVM> Users { get; set; }
        public ObservableCollection<UserVM> SelectedUsers { get; set; }
        public ObservableCollection<SelectedGroupVM> Groups { get; set; }

        public DelegateCommand ConfirmSelectionCommand { get; private set; }
        public DelegateCommand CheckedChangedCommand { get; private set; }
        public DelegateCommand<SelectedGroupVM> SelectedGroupCommand { get; private set; }
        public DelegateCommand ResetCommand { get; private set; }

        public FilterableList<UserVM> Filterable { get; private set; }

        public bool CanSelect
        {
            get { return canSelect; }
            set { SetProperty(ref canSelect, value); }
        }

        public string SearchText
        {
            get { return searchText; }
            set {
                // Matching is a case-insensitive substring test; ResetCommand sets "", which
                // Contains accepts for every name, so all users show again.
                if (SetProperty(ref searchText, value))
                    Filterable.SetFilter(u => ((UserVM)u).DisplayName.Contains(value, StringComparison.OrdinalIgnoreCase));
            }
        }

        public SelectUsersConfirmationVM(List<ExtendedUser> userIds, UserService service)
        {
            this.service = service;
            var users = userIds.ConvertAll(UserFactory.Instance.Create);
            SelectedUsers = new ObservableCollection<UserVM>();
            // Fires on each change to the collection, so CanSelect follows every Clear and Add
            // made in CheckedChanged.
            SelectedUsers.CollectionChanged += (a,b) => { CanSelect = SelectedUsers.Any(); };
            Users = new ObservableCollection<UserVM>(users);
            // A group's name is its unit stack joined with "/", so units A then B give "A/B"; a
            // unit without an Id gets a new random Guid each time this runs.
            var groups = service.OUs.Select(ou => new SelectedGroupVM(ou.Id ?? Guid.NewGuid(), string.Join("/", ExtendedOU.GetOUStack(ou, service.OUs).Select(o => o.Name))))
                .OrderBy(g => g.Name).ToList();
            // Added after sorting so it stays last; Guid.Empty is the marker SelectedGroupExecute
            // uses to select users with no OrganizationalUnitId.
            groups.Add(new SelectedGroupVM(Guid.Empty, (string)Application.Current.Resources["Undefined"]));
            Groups = new ObservableCollection<SelectedGroupVM>(groups);
            Filterable = new FilterableList<UserVM>(Users, "GroupNameFull", "DisplayName");
            Filterable.UpdateSortings(new Sorting("GroupNameFull"), new Sorting("DisplayName"));

            ConfirmSelectionCommand = new DelegateCommand(ConfirmSelection, CanConfirmSelection);
            CheckedChangedCommand = new DelegateCommand(CheckedChanged);
            SelectedGroupCommand = new DelegateCommand<SelectedGroupVM>(SelectedGroupExecute);
            ResetCommand = new DelegateCommand(() => { SearchText = ""; });
        }

        private void SelectedGroupExecute(SelectedGroupVM group)
        {
            IEnumerable<ExtendedUser> users = service.GetUsers().Where(u => u.IsInOrganizationUnit(group.Id));
            if (group.Id == Guid.Empty)
                users = service.GetUsers().Where(u => !u.OrganizationalUnitId.HasValue).ToList();
            foreach (var user in users)
            {
                // Users known to the service but missing from this dialog's list are skipped;
                // matched ones copy the group's state, so unchecking a group also deselects its
                // members.
                var userVM = Users.FirstOrDefault(u => u.Id == user.UserId);
                if (userVM != null)
                    userVM.IsSelected = group.Selected;
            }

            CheckedChanged();
        }

        private void CheckedChanged()
        {
            // Rebuilding from scratch keeps SelectedUsers in the same order as Users.
            SelectedUsers.Clear();
            SelectedUsers.AddRange(Users.Where(u => u.IsSelected));
            // Needed because CanConfirmSelection reads SelectedUsers, and the command does not
            // watch that collection itself.
            ConfirmSelectionCommand.RaiseCanExecuteChanged();
        }

        private bool CanConfirmSelection() => SelectedUsers.Any();

        private void ConfirmSelection()
        {
        }

        private SelectedGroupVM _selectedGroup;
        public SelectedGroupVM SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // Unlike SetProperty, this runs the group selection and raises the change on every
                // assignment, even when the value is unchanged.
                _selectedGroup = value;
                SelectedGroupExecute(value);
                RaisePropertyChanged();
            }
        }
    }

    public class SelectedGroupVM : BindableBase
    {
        public SelectedGroupVM(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }

        private bool selected;
        public bool Selected
        {
            get { return selected; }
            set
            {
                // Raises PropertyChanged on every set, even when the value stays the same.
                selected = value;
                RaisePropertyChanged();
            }
        }
    }
}
