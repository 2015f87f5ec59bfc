/*
 * Lets the user pick people from a given set of users, filter them by name and toggle whole
 * organisational groups, then publishes the chosen ids back to the requester. OnNavigatedTo must
 * run first, because it builds Users, SelectedUsers, Filterable, Groups and two of the commands
 * from the navigation parameters. Checkbox changes and group toggles both end in CheckedChanged,
 * which rebuilds SelectedUsers from the IsSelected flags. That collection drives CanSelect and the
 * confirm command. ConfirmSelection sends the ids together with the request id through the event
 * aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Common.Tools;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class SelectUsersVM : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private bool canSelect;
        private UserService service;
        /// <summary>
        /// Received in OnNavigatedTo and echoed back in SelectedUsersMessage, so the requester can
        /// match the reply to its own request.
        /// </summary>
        private string selectionRequestId;
        private IEventAggregator aggregator;
        private string searchText;
        private bool focusFilter;
        private SelectedGroupVM _selectedGroup;

        public ObservableCollection<UserVM> Users { get; set; }

        public ObservableCollection<UserVM> SelectedUsers { get; set; }

        public ObservableCollection<SelectedGroupVM> Groups { get; set; }

        public DelegateCommand ConfirmSelectionCommand { get; private set; }

        public DelegateCommand CheckedChangedCommand { get; private set; }

        public bool CanSelect
        {
            get
            {
                return this.canSelect;
            }
            set
            {
                // CannotSelect is computed, so it is raised only when CanSelect actually changes.
                if (this.SetProperty(ref this.canSelect, value, nameof(CanSelect)))
                {
                    this.OnPropertyChanged(() => this.CannotSelect);
                }
            }
        }

        public bool CannotSelect => !this.CanSelect;

        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                if (this.SetProperty(ref this.searchText, value, nameof(SearchText)))
                {
                    // Each new search term replaces the whole filter; the lambda captures value,
                    // so the filter keeps the term it was created with.
                    this.Filterable.SetFilter(u => StringExtensions.Contains(((UserVM)u).DisplayName, value, StringComparison.OrdinalIgnoreCase));
                }
            }
        }

        public bool FocusFilter
        {
            get { return this.focusFilter; }
            set
            {
                this.focusFilter = value;
                RaisePropertyChanged(nameof(FocusFilter));
            }
        }

        public SelectedGroupVM SelectedGroup
        {
            get
            {
                return this._selectedGroup;
            }

            set
            {
                this._selectedGroup = value;
                // A group set through binding applies its Selected flag to its members, the same
                // work that SelectedGroupCommand does.
                this.SelectedGroupExecute(value);
                RaisePropertyChanged(nameof(SelectedGroup));
            }
        }

        public FilterableList<UserVM> Filterable { get; set; }

        public DelegateCommand ResetCommand { get; private set; }

        public DelegateCommand<SelectedGroupVM> SelectedGroupCommand { get; set; }

        /// <summary>
        /// Returning true keeps this view in the region after navigating away from it.
        /// </summary>
        public bool KeepAlive
        {
            get
            {
                return true;
            }
        }

        public SelectUsersVM(UserService service, IEventAggregator aggregator)
        {
            this.service = service;
            this.aggregator = aggregator;
            this.ConfirmSelectionCommand = new DelegateCommand(this.ConfirmSelection, this.CanConfirmSelection);
            this.CheckedChangedCommand = new DelegateCommand(this.CheckedChanged);
        }

        /// <summary>
        /// Rebuilds the selection from the IsSelected flags instead of tracking single changes, so
        /// it stays correct after bulk group toggles; the confirm button is re-evaluated
        /// afterwards.
        /// </summary>
        private void CheckedChanged()
        {
            this.SelectedUsers.Clear();
            this.SelectedUsers.AddRange(this.Users.Where(u => u.IsSelected));
            this.ConfirmSelectionCommand.RaiseCanExecuteChanged();
        }

        private bool CanConfirmSelection()
        {
            return this.SelectedUsers.Any();
        }

        private void ConfirmSelection()
        {
            var SelectedIds = this.SelectedUsers.Select(u => u.Id).ToList();
            var message = new SelectedUsersMessage(SelectedIds, selectionRequestId);
            this.aggregator.GetEvent<SelectedUsersEvent>().Publish(message);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Expects "ids" to be a List<string> and "requestId" to be present; the candidates
            // offered are exactly the users for those ids.
            var initialSelectedIds = (List<string>)navigationContext.Parameters["ids"];
            this.selectionRequestId = navigationContext.Parameters["requestId"].ToString();
            var users = this.service.GetUsersByIds(initialSelectedIds).ToList().ConvertAll(UserFactory.Instance.Create);

            // track changes to the user selection
            this.SelectedUsers = new ObservableCollection<UserVM>();
            // CanSelect follows every add, remove or clear on SelectedUsers.
            this.SelectedUsers.CollectionChanged += (a, b) => this.CanSelect = this.SelectedUsers.Any();

            this.Users = new ObservableCollection<UserVM>(users);
            this.Filterable = new FilterableList<UserVM>(this.Users, "GroupNameFull", "DisplayName");
            Filterable.UpdateSortings(new Sorting("GroupNameFull"), new Sorting("DisplayName"));
            // Each group is named by its full OU path, the names from GetOUStack joined with "/",
            // and an OU without an Id gets a new random Guid.
            var groups = this.service.OUs.Select(ou => new SelectedGroupVM(ou.Id ?? Guid.NewGuid(), string.Join("/", ExtendedOU.GetOUStack(ou, this.service.OUs).Select(o => o.Name))))
                .OrderBy(g => g.Name).ToList();

            // Add the - undefined - group.
            groups.Add(new SelectedGroupVM(Guid.Empty, (string)Application.Current.Resources["Undefined"]));
            this.Groups = new ObservableCollection<SelectedGroupVM>(groups);

            this.ConfirmSelectionCommand.RaiseCanExecuteChanged();
            this.CheckedChangedCommand.RaiseCanExecuteChanged();

            this.SelectedGroupCommand = new DelegateCommand<SelectedGroupVM>(this.SelectedGroupExecute);
            this.ResetCommand = new DelegateCommand(() => this.SearchText = "");

            // Asks the view to focus the search box once the data is in place.
            this.FocusFilter = true;
        }

        private void SelectedGroupExecute(SelectedGroupVM group)
        {
            // Members are looked up in the full user service and then matched against Users by id,
            // so members not offered in this selection are skipped.
            IEnumerable<Infrastructure.Model.Users.ExtendedUser> groupUsers = this.service.GetUsers().Where(u => u.IsInOrganizationUnit(group.Id));
            // Guid.Empty marks the undefined group, which stands for users with no organisational
            // unit; its query replaces the one built above before that one is enumerated.
            if (group.Id == Guid.Empty)
            {
                groupUsers = this.service.GetUsers().Where(u => !u.OrganizationalUnitId.HasValue).ToList();
            }

            foreach (var user in groupUsers)
            {
                var u = this.Users.FirstOrDefault(u2 => u2.Id == user.UserId);
                if (u != null)
                {
                    // Checking a group selects its members and unchecking deselects them, even
                    // members that were picked one by one.
                    u.IsSelected = group.Selected;
                }
            }
            this.CheckedChanged();
        }

        /// <summary>
        /// Returning false makes Prism create a new instance for each navigation rather than reuse
        /// this one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
