/*
 * Keeps the contact list in one of two modes, a filtered and grouped flat list (Filterable) or an
 * organizational-unit tree (UserTree), and exposes whichever is current through SelectedVM.
 * UpdateFilter, received from UserFilterEvent, picks the mode from the grouping. The flat list
 * only exists after OnNavigatedTo has received a "filter" parameter and built Users and Filterable
 * on the dispatcher. Selections go through SelectionChanged to UserSelected, which navigates the
 * right-hand region to a single-user or multi-user view. Favorite, user and status change
 * notifications from the service and aggregator refresh the matching items on the dispatcher.
 */
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Filters;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Events;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class ContactListVM : BindableBase, IActiveAware, INavigationAware
    {
        private readonly UserService service;
        /// <summary>
        /// Region named "RightRegion", resolved in the constructor; user details are navigated into
        /// it.
        /// </summary>
        private IRegion region;
        private RegionManager manager;
        private UserFilter userFilter;
        /// <summary>
        /// Holds either Filterable (flat mode) or the UserTree root (OU mode); the view binds to
        /// whichever is set.
        /// </summary>
        private object selectedVM;
        private bool treeMode;
        private bool showAll;
        private ConversationRepository repository;
        /// <summary>
        /// Localized "MyContacts" resource, read once when the type initializes; SelectGroup
        /// compares group header strings against it.
        /// </summary>
        private static string FavoriteGroupName = (string)Application.Current.Resources["MyContacts"];
        private ClientSettings clientSettings;

        /// <summary>
        /// Null until the first OnNavigatedTo with a "filter" parameter; SelectGroup looks users up
        /// here by Id.
        /// </summary>
        private ObservableCollection<UserVM> Users { get; set; }
        public ObservableCollection<UserVM> SelectedUsers { get; set; }
        public DelegateCommand OpenConversationCommand { get; private set; }

        public DelegateCommand<object> SelectItemsCommand { get; set; }
        public System.Windows.Input.ICommand SelectGroupCommand { get; set; }

        public FilterableUsers Filterable { get; set; }
        public NodeVM<object> UserTree { get; set; }
        public object SelectedVM
        {
            get { return selectedVM; }
            set { SetProperty(ref selectedVM, value); }
        }

        public bool TreeMode
        {
            get { return treeMode; }
            set { SetProperty(ref treeMode, value); }
        }
        public UserFilterVM FilterVM { get; set; }

        

        /// <summary>
        /// Stores the filter, so ShowAll and status changes can re-apply it later, then chooses the
        /// mode: OU grouping shows the tree and any other grouping filters and regroups the flat
        /// list.
        /// </summary>
        private void UpdateFilter(UserFilter userFilter)
        {
            this.userFilter = userFilter;
            TreeMode = userFilter.SelectedGrouping == UserFilter.Grouping.OU;

            if (!TreeMode)
            {
                SelectedVM = Filterable;
                Filterable?.SetFilter(u => Filter(u, userFilter.Text));
                ChangeGrouping(userFilter);
            }
            else
            {
                if (UserTree == null)
                {
                    // Built once from the service's OU tree plus the folder for users without an
                    // OU, then reused; later calls only refilter it.
                    UserTree = new NodeVM<object>(null, null);
                    foreach (var c in service.OUTree)
                        UserTree.Add(GenerateTree(c));

                    UserTree.Add(GetOutsideFolder());
                }

                // FilterTree returns the same root instance, so SetProperty would see no change;
                // clearing it first forces the view to rebind.
                SelectedVM = null;
                SelectedVM = FilterTree(UserTree, userFilter);
            }

        }

        /// <summary>
        /// Marks every user node visible when its name matches the text and it passes
        /// MyContactsFilter, then derives folder visibility and expansion, then sorts every level
        /// by Name. It mutates the tree in place and returns the same root.
        /// </summary>
        private NodeVM<object> FilterTree(NodeVM<object> userTree, UserFilter userFilter)
        {
            userTree.Traverse(item =>
            {
                if (item is OUUserVM)
                {
                    var vm = (OUUserVM)item;
                    vm.Visile = UserFilters.NameContains(vm.Node as UserVM, userFilter.Text) &&
                                MyContactsFilter(vm.Node, userFilter.Text);
                }
            });

            // Repeats until no folder's visibility changes in a pass, so visibility settles up
            // nested folders whatever order Traverse visits them in. For example, a hidden parent
            // visited before its child folder turns visible becomes visible on the next pass.
            bool anyChanged = false;
            do
            {
                anyChanged = false;
                userTree.Traverse(item =>
                {
                    if (item is OUFolderVM)
                    {
                        var vm = (OUFolderVM)item;
                        bool visile;
                        if (vm.Childs.Any(c => c.Visile) ||
                            (!string.IsNullOrWhiteSpace(userFilter.Text) &&
                            OUFilters.NameContains(vm.Node as ExtendedOU, userFilter.Text)))
                        {
                            visile = true;
                        }
                        else { visile = false; }

                        // A folder is expanded when any child is expanded, is a favorite, or is in
                        // the current user's group. Only visibility changes drive another pass.
                        bool expanded = vm.Childs.Any(c => c.IsExpanded || UserFilters.IsFavorite(c.Node) || UserFilters.IsInGroup(c.Node, service.GetMyself().GroupName));
                        vm.IsExpanded = expanded;

                        if (!anyChanged)
                            anyChanged = visile != vm.Visile;

                        vm.Visile = visile;
                    }
                });
            } while (anyChanged);

            // Replaces each non-empty Childs collection with a new one ordered by Name, rather
            // than reordering it in place.
            userTree.Traverse(item =>
            {
                if (item.Childs.Any())
                {
                    var sorted = item.Childs.OrderBy(c => c.Name).ToList();
                    item.Childs = new ObservableCollection<NodeVM<object>>(sorted);
                }
            });

            return userTree;
        }

        /// <summary>
        /// Builds an always-expanded folder named from the "Undefined" resource that holds the
        /// users whose OU is null (GetUsersByOU(null)).
        /// </summary>
        public OUFolderVM GetOutsideFolder()
        {
            var ou = new OUFolderVM(new ExtendedOU(new OrganizationalUnit
            {
                Id = null,
                Name = (string)Application.Current.Resources["Undefined"]
            }), "ιzz")
            {
                IsExpanded = true
            };

            var users = service.GetUsersByOU(null)?.ConvertAll(UserFactory.Instance.Create);
            foreach (var u in users)
            {
                var user = new OUUserVM(u, u.DisplayName);
                ou.Add(user);
            }

            return ou;
        }

        /// <summary>
        /// Recursively builds a folder for the OU: subfolders first, then its own users. A
        /// subfolder is kept only if it ended up with at least one child, so branches with no users
        /// at any depth are dropped.
        /// </summary>
        private NodeVM<object> GenerateTree(ExtendedOU ou)
        {
            var tree = new OUFolderVM(ou, ou.Name);
            var users = service.GetUsersByOU(ou.Id)?.ConvertAll(UserFactory.Instance.Create);
            foreach (var c in ou.Childs)
            {
                var child = GenerateTree(c);
                // Child contains both its subfolders and its users, so this keeps a branch as long
                // as any user exists somewhere below it.
                if (child.Childs?.Any() == true)
                    tree.Add(child);
            }

            users?.ForEach(u => tree.Add(new OUUserVM(u, u.DisplayName)));
            return tree;
        }

        public event EventHandler IsActiveChanged;

        public bool ShowAll
        {
            get { return showAll; }
            set
            {
                SetProperty(ref showAll, value);
                // Re-runs UpdateFilter with the stored filter, because both MyContactsFilter and
                // the GroupName grouping in ChangeGrouping depend on ShowAll.
                UpdateFilter(userFilter);
            }
        }


        public bool IsActive { get; set; }


        /// <summary>
        /// Clears IsSelected on every flat-list item, then re-applies the filter using the stored
        /// filter's text.
        /// </summary>
        private void ChangeVisibility(string value)
        {
            foreach (var p in Filterable.Items)
                p.IsSelected = false;

            Filterable.SetFilter(u => Filter(u, userFilter.Text));
        }

        /// <summary>
        /// An item is shown only when it passes both the "my contacts" rule and the name search.
        /// </summary>
        public bool Filter(object obj, string value)
        {
            return MyContactsFilter(obj, value) && SearchFilter(obj, value);
        }

        /// <summary>
        /// Lets a user through when ShowAll is on, when the user is a favorite, when the user
        /// shares the current user's full group name, or whenever any search text is present. For
        /// example, with ShowAll off and empty text, only favorites and same-group colleagues show;
        /// typing "a" widens the set to everyone, and SearchFilter then narrows it by name.
        /// </summary>
        public bool MyContactsFilter(object obj, string value)
        {
            if (ShowAll)
                return true;

            UserVM usr = obj as UserVM;
            if (usr.IsFavorite)
                return true;

            var myself = service.GetMyself();
            if (usr.GroupNameFull == myself.GroupNameFull)
                return true;

            if (!string.IsNullOrEmpty(value))
                return true;

            return false;
        }

        public bool SearchFilter(object obj, string value)
        {
            return UserFilters.NameContains((UserVM)obj, value);
        }

        /// <summary>
        /// Sets grouping and sort keys for the flat list. GroupName without search text groups by
        /// full group name when ShowAll is on, otherwise by CustomGroup ordered by
        /// CustomGroupPriority. With search text it always groups by full group name. Grouping
        /// values not listed here leave the list unchanged.
        /// </summary>
        private void ChangeGrouping(UserFilter value)
        {
            switch (value.SelectedGrouping)
            {
                default:
                    break;
                case UserFilter.Grouping.GroupName:
                    if (string.IsNullOrEmpty(value.Text))
                    {
                        if (ShowAll)
                        {
                            Filterable.UpdateGrouping("GroupNameFull");
                            Filterable.UpdateSortings(new Sorting("GroupNameFull"), new Sorting("DisplayName"));
                        }
                        else
                        {
                            Filterable.UpdateGrouping("CustomGroup");
                            Filterable.UpdateSortings(new Sorting("CustomGroupPriority"), new Sorting("CustomGroup"), new Sorting("DisplayName"));
                        }
                    }
                    else
                    {
                        Filterable.UpdateGrouping("GroupNameFull");
                        Filterable.UpdateSortings(new Sorting("GroupNameFull"), new Sorting("DisplayName"));
                    }
                    break;
                case UserFilter.Grouping.Status:
                    Filterable.UpdateGrouping("StatusLong");
                    Filterable.UpdateSorting("Status", true);
                    break;
                case UserFilter.Grouping.None:
                    Filterable.UpdateGrouping("");
                    Filterable.UpdateSorting("DisplayName");
                    break;
            }

        }

        /// <summary>
        /// Turns a command parameter into user ids: a tree user gives one id, a folder gives the
        /// users of the OUs returned by GetOUChilds plus its own users, and anything else is
        /// treated as a list of UserVM.
        /// </summary>
        private void SelectionChanged(object value)
        {
            try
            {
                List<UserVM> selection = new List<UserVM>();
                if (value is OUUserVM)
                {
                    selection = new List<UserVM> { (value as OUUserVM).Node as UserVM };
                }
                else if (value is OUFolderVM)
                {
                    var ou = (value as OUFolderVM).Node as ExtendedOU;
                    var userIds = new List<string>();
                    // The folder for users without an OU has a null Id; for it only
                    // GetUsersByOU(null) is collected.
                    if (ou.Id != null)
                    {
                        var childIds = service.GetOUChilds(ou.Id).ToList();

                        foreach (var child in childIds)
                        {
                            var childUsers = service.GetUsersByOU(child.Id)?.Select(u => u.UserId).ToList();
                            if (childUsers != null && childUsers.Any())
                                userIds.AddRange(childUsers);
                        }
                    }

                    var users = service.GetUsersByOU(ou.Id)?.Select(u => u.UserId);
                    if (users != null)
                        userIds.AddRange(users);


                    UserSelected(userIds);

                    // The folder case has already navigated, so it returns here and skips the list
                    // handling below.
                    return;
                }
                else selection = (value as System.Collections.IList)?.Cast<UserVM>()?.ToList();

                if (selection != null)
                    UserSelected(selection.Select(u => u.Id).ToList());
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Does nothing while the view is inactive. More than one id navigates to
        /// "SelectedUsersView" with "ids", exactly one to "UserView" with "id", and an empty list
        /// does nothing. A null list deactivates the first active view in the region.
        /// </summary>
        private void UserSelected(List<string> userIds)
        {
            if (!IsActive)
                return;

            if (userIds != null)
            {
                NavigationParameters parameters = new NavigationParameters();
                if (userIds.Count > 1)
                {
                    parameters.Add("ids", userIds);
                    region.RequestNavigate("SelectedUsersView", parameters);
                }
                else if (userIds.Count > 0)
                {
                    parameters.Add("id", userIds.FirstOrDefault());
                    region.RequestNavigate("UserView", parameters);
                }

            }
            else
            {
                var view = region.ActiveViews.FirstOrDefault();
                if (view != null)
                    region.Deactivate(view);
            }
        }

        /// <summary>
        /// Acts only when a "filter" parameter is present, and does all its work on the UI
        /// dispatcher. On the first such call it creates Users from the service, wraps them in
        /// Filterable grouped by CustomGroup and applies the default list view from client
        /// settings.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters["filter"] != null)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SelectedUsers.Clear();
                    if (Users == null)
                    {
                        var users = service.GetUsers();
                        Users = new ObservableViewModelCollection<UserVM, ExtendedUser>(
                                         users, UserFactory.Instance.Create, false);

                        Filterable = new FilterableUsers(Users, "CustomGroup");

                        FilterVM.SelectedGrouping = clientSettings.DefaultUserListView;
                        Filterable.UpdateSortings(new Sorting("CustomGroupPriority"), new Sorting("CustomGroup"), new Sorting("DisplayName"));

                    }

                    ChangeVisibility(navigationContext.Parameters["filter"].ToString());
                    // Filterable is a plain auto-property, so bindings learn about the new
                    // instance only through this explicit notification.
                    RaisePropertyChanged("Filterable");
                }));

            }

        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        { }

        /// <summary>
        /// All setup depends on a non-null service. With a null service, as the design-time
        /// subclass passes, the commands, subscriptions, FilterVM and SelectedUsers all stay null.
        /// </summary>
        public ContactListVM(UserService service, RegionManager manager, IEventAggregator aggregator, ConversationService conversationService
            , ConversationRepository repository, SettingsService settings)
        {
            if (service != null)
            {
                clientSettings = settings.Client;
                userFilter = new UserFilter("", UserFilter.Grouping.GroupName);

                SelectItemsCommand = new DelegateCommand<object>(SelectionChanged);
                OpenConversationCommand = new DelegateCommand(OpenConversation);

                if (manager != null)
                {
                    // Region, manager and repository are set only when a manager is given, and
                    // OpenConversation and UserSelected use them.
                    this.region = manager.Regions["RightRegion"];
                    this.manager = manager;
                    this.repository = repository;
                    
                }
               

                this.service = service;
                this.service.UserIsFavoriteChanged += OnUserIsFavoriteChanged;
                this.service.UsersChanged += OnUsersChanged;

                if (aggregator != null)
                {
                    aggregator.GetEvent<UserFilterEvent>().Subscribe(UpdateFilter);
                    aggregator.GetEvent<StatusChangedEvent>().Subscribe(OnStatusChanged);

                }
                SelectGroupCommand = new DelegateCommand<object>(SelectGroup, CanSelectGroup);

                FilterVM = new UserFilterVM(aggregator);

               

                SelectedUsers = new ObservableCollection<UserVM>();
                SelectedUsers.CollectionChanged += (a, b) => { };
            }
        }

        /// <summary>
        /// Uses only the first selected user. It gets or adds a recent-conversation entry for that
        /// user through the repository, queued on the UI thread at Background priority, then
        /// navigates "SubRegion" to "RecentsListView" with that entry's Id.
        /// </summary>
        private void OpenConversation()
        {
            UserVM selected = SelectedUsers.FirstOrDefault();
            if (selected != null)
            {
                RecentContact recent = null;
                ThreadContext.RunOnUIThread(new Action(() =>
                {
                    recent = repository.AddRecentIfNotExists(new List<string> { selected.Id });
                }), System.Windows.Threading.DispatcherPriority.Background);
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("recentId", recent.Id);
                manager.Regions["SubRegion"].RequestNavigate("RecentsListView", parameters);
            }
        }

        /// <summary>
        /// The item is found on the calling thread, and EditItem is dispatched to the UI thread.
        /// </summary>
        private void OnUserIsFavoriteChanged(string userId)
        {
            var user = Filterable?.Items?.FirstOrDefault(u => u.Id == userId);
            if (user != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Filterable?.EditItem(user);
                }));
            }
        }

        /// <summary>
        /// Replaces SelectedUsers with the members of a clicked group header. A string matching the
        /// favorites name selects favorites, any other string selects that named group, a
        /// StatusInfo selects users with that status, and null selects users with no group.
        /// </summary>
        private void SelectGroup(object group)
        {
            SelectedUsers.Clear();
            if (group is string)
            {
                if ((string)group == FavoriteGroupName)
                {
                    var favs = service.GetFavorites();
                    foreach (var item in favs)
                    {
                        // Service results are matched to existing view models by Id, and ids not
                        // present in Users are skipped.
                        var user = Users.FirstOrDefault(u => u.Id == item.UserId);
                        if (user != null)
                        {
                            SelectedUsers.Add(user);
                        }
                    }
                }
                else
                {
                    var groupUsers = service.GetGroup(group.ToString());
                    foreach (var item in groupUsers)
                    {
                        var user = Users.FirstOrDefault(u => u.Id == item.UserId);
                        if (user != null)
                        {
                            SelectedUsers.Add(user);
                        }
                    }
                }
            }
            else if (group is StatusInfo)
            {
                var statusUsers = service.GetUsersWithStatus(((StatusInfo)group).Value);
                foreach (var item in statusUsers)
                {
                    var user = Users.FirstOrDefault(u => u.Id == item.UserId);
                    if (user != null)
                    {
                        SelectedUsers.Add(user);
                    }
                }
            }
            else if (group == null)
            {
                var noGroup = service.GetGroup(null);
                foreach (var item in noGroup)
                {
                    var user = Users.FirstOrDefault(u => u.Id == item.UserId);
                    if (user != null)
                    {
                        SelectedUsers.Add(user);
                    }
                }
            }

        }

        private bool CanSelectGroup(object group)
        {
            return true;
        }

        /// <summary>
        /// Both the lookup and EditItem run on the dispatcher for each changed id; a null id list
        /// does nothing.
        /// </summary>
        private void OnUsersChanged(IEnumerable<string> userIds)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (userIds != null)
                    foreach (var id in userIds)
                    {
                        var user = Filterable?.Items?.FirstOrDefault(u => u.Id == id);
                        if (user != null)
                        {
                            Filterable?.EditItem(user);
                        }
                    }
            }));
        }

        /// <summary>
        /// The status change is shown on the item, then grouping is re-applied because Status
        /// grouping and sorting read the status.
        /// </summary>
        private void OnStatusChanged(UserStatus userStatus)
        {
            var user = Filterable?.Items?.FirstOrDefault(u => u.Id == userStatus.UserId);
            if (user != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    user.NotiffyStatusChange();
                    // Uses the filter stored by UpdateFilter, so the grouping stays consistent
                    // with the current search text and ShowAll.
                    ChangeGrouping(userFilter);
                }));
            }
        }
    }
}
