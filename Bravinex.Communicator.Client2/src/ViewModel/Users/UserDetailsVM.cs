/*
 * Shows one user's details and acts on that user: start a conversation, open an email, watch or
 * unwatch the user, and browse two expensive tabs. The instance is reused across navigations.
 * OnNavigatedTo schedules Initialize on the dispatcher, which loads the user from the "id"
 * parameter and refreshes the commands that depend on User. The hierarchy tab (index 1) and the
 * last-conversations tab (index 2) are rebuilt from the services on each read. SelectedTabIndex
 * raises the matching change notification so the binding reads them. Choosing a conversation opens
 * it read-only in the right region.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Commands;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class UserDetailsVM : BindableBase, INavigationAware
    {
        private UserService service;
        private IRegionManager regionManager;
        private ConversationRepository repository;
        private ConversationService convService;
        private UserWatcherService userWatcher;
        /// <summary>
        /// These are public fields, and the constructor registers them with the global watch
        /// commands.
        /// </summary>
        public DelegateCommand StartWatchingCommand;
        public DelegateCommand StopWatchingCommand;

        public UserVM User { get; set; }
        public DelegateCommand StartConversationCommand { get; set; }
        public DelegateCommand StartEmailCommand { get; set; }

        /// <summary>
        /// Returns null unless tab 2 is selected; otherwise each read queries the repository again,
        /// so nothing is cached.
        /// </summary>
        public ObservableCollection<ConversationVM> LastConversations
        {
            // Performance: instantiate conversations only when visible (when tab selected).
            get { return this.SelectedTabIndex != 2 ? null : this.GetLastConversations(); }
        }

        /// <summary>
        /// Returns null unless tab 1 is selected; otherwise each read rebuilds the whole hierarchy.
        /// </summary>
        public FilterableList<HierarchicalUserVM> UsersHierarchy
        {
            // Performance: build the hierarchy only when visible (when tab selected).
            get { return this.SelectedTabIndex != 1 ? null : this.GetUsersHierarchy(); }
        }

        private ConversationVM selectedConversation;
        private int selectedTabIndex;

        public ConversationVM SelectedConversation
        {
            get { return this.selectedConversation; }
            set
            {
                if (this.SetProperty(ref this.selectedConversation, value, nameof(SelectedConversation)))
                {
                    // Only a non-null selection navigates; clearing the selection leaves the right
                    // region as it is.
                    this.NavigateToConversation(this.selectedConversation?.GetModel());
                }

            }
        }

        private void NavigateToConversation(ExtendedConversation conv)
        {
            if (conv != null)
            {
                // Statuses are refreshed through the repository before the conversation is handed
                // to the view, which also receives readonly set to true.
                conv = this.repository.UpdateStatuses(conv);

                var parameter = new NavigationParameters();
                parameter.Add("conversation", conv);
                parameter.Add("readonly", true);

                this.regionManager.Regions["RightRegion"].RequestNavigate("ActiveConversationView", parameter);
            }
        }

        private static bool cancel;
        public int SelectedTabIndex
        {
            get { return this.selectedTabIndex; }
            set
            {
                // Notifications fire only when the index actually changes, so reselecting the same
                // tab does not rebuild its content.
                if (this.SetProperty(ref this.selectedTabIndex, value, nameof(SelectedTabIndex)))
                {
                    if (value == 1)
                    {
                        this.OnPropertyChanged(nameof(this.UsersHierarchy));
                    }

                    if (value == 2)
                    {
                        this.OnPropertyChanged(nameof(this.LastConversations));
                    }
                }
            }
        }

        /// <summary>
        /// Fixed at construction from the client setting DisableConversationHistory.
        /// </summary>
        public bool CanViewHistory { get; }

        private FilterableList<HierarchicalUserVM> GetUsersHierarchy()
        {
            if (!cancel)
            {
                try
                {
                    if (this.User == null)
                    {
                        return null;
                    }
                    else
                    {
                        var allUsers = new ObservableCollection<HierarchicalUserVM>();

                        // Queries every UserLevel value relative to the shown user, skips levels
                        // that return null, and tags each user with the level it came from; two
                        // levels returning 3 and 0 users give 3 entries.
                        foreach (UserLevel level in Enum.GetValues(typeof(Infrastructure.Model.Users.UserLevel)))
                        {
                            var users = this.service.GetUsersOnLevel(this.User.Id, level);
                            if (users != null)
                            {
                                var userVMs = users.ConvertAll(u => UserFactory.Instance.Create(u)).ConvertAll(u => new HierarchicalUserVM(u, level));
                                allUsers.AddRange(userVMs);
                            }
                        }

                        // Entries are sorted by Level first and then by UserName, and the list
                        // filters on GroupNameFull.
                        var sortings = new List<Sorting>
                    {
                        new Sorting("Level", true),
                        new Sorting("UserName")
                    };
                        var filter = new FilterableList<HierarchicalUserVM>(allUsers, new List<string> { "GroupNameFull" }, sortings);

                        return filter;
                    }
                }
                catch
                {
                    // ignored
                }
            }
            // Reached when the static cancel flag is set or building threw; the binding then
            // receives null.
            return null;

        }



        private ObservableCollection<ConversationVM> GetLastConversations()
        {
            if (!cancel)
            {
                try
                {
                    var result = new ObservableCollection<ConversationVM>();

                    // With no User, a null id is passed to GetFilterForUser.
                    var filter = this.convService.GetFilterForUser(this.User?.Id);
                    var convs = this.repository.GetConversations(filter, 1, 10)?.item;
                    // A null result from the repository leaves an empty collection; only an
                    // exception yields null.
                    if (convs != null)
                    {
                        result = new ObservableCollection<ConversationVM>(convs.ConvertAll(c => new ConversationVM(c, this.service, false)));
                    }

                    return result;
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return null;
        }

        public UserDetailsVM(IRegionManager manager, UserService service, ConversationRepository repository, ConversationService convService, UserWatcherService userWatcher, Infrastructure.Service.SettingsService settings)
        {
            this.service = service;
            this.regionManager = manager;
            this.repository = repository;
            this.convService = convService;
            this.userWatcher = userWatcher;

            // StartConversation is enabled only once Initialize has set User; registering with
            // GlobalCommands lets the shared composite commands invoke these commands.
            this.StartConversationCommand = new DelegateCommand(this.StartConversation, () => this.User != null);
            GlobalCommands.StartConversationCommand.RegisterCommand(this.StartConversationCommand);
            this.StartWatchingCommand = new DelegateCommand(this.StartWatchingUser, this.CanStartWatchingUser);
            this.StopWatchingCommand = new DelegateCommand(this.StopWatchingUser, this.CanStopWatchingUser);
            this.StartEmailCommand = new DelegateCommand(this.StartEmail, this.CanStartEmail);
            GlobalCommands.StartWatchingUserCommand.RegisterCommand(this.StartWatchingCommand);
            GlobalCommands.StopWatchingUserCommand.RegisterCommand(this.StopWatchingCommand);
            GlobalCommands.OpenEmailClientCommand.RegisterCommand(this.StartEmailCommand);
            this.CanViewHistory = !settings.Client.DisableConversationHistory;
        }

        private bool CanStartEmail()
        {
            return !string.IsNullOrWhiteSpace(this.User?.Email);
        }

        private void StartEmail()
        {
            try
            {
                // Hands a mailto: URI to the shell so the default mail client opens; any failure
                // is swallowed.
                System.Diagnostics.Process.Start($"mailto:{this.User.Email}");
            }
            catch
            {
            }
        }

        private bool CanStopWatchingUser()
        {
            return this.userWatcher.HasSubject(this.User?.Id);
        }

        private void StopWatchingUser()
        {
            this.userWatcher.RemoveSubject(this.User?.Id);
            // Both watch commands are refreshed, since each one's CanExecute is the negation of
            // the other's.
            this.StartWatchingCommand.RaiseCanExecuteChanged();
            this.StopWatchingCommand.RaiseCanExecuteChanged();
        }

        private bool CanStartWatchingUser()
        {
            return !this.userWatcher.HasSubject(this.User?.Id);
        }

        private void StartWatchingUser()
        {
            this.userWatcher.AddSubject(this.User?.Id);
            this.StartWatchingCommand.RaiseCanExecuteChanged();
            this.StopWatchingCommand.RaiseCanExecuteChanged();
        }

        private void StartConversation()
        {
            // Reuses or creates a recent entry for this single user, then opens the recents list
            // on that entry by its id.
            var result = this.repository.AddRecentIfNotExists(new List<string>() { this.User.Id });

            var parameter = new NavigationParameters();
            parameter.Add("recentId", result.Id);
            this.regionManager.Regions["SubRegion"].RequestNavigate("RecentsListView", parameter);
        }

        public void Initialize(string userId)
        {
            var user = this.service.GetUser(userId);
            this.User = UserFactory.Instance.Create(user);
            this.OnPropertyChanged(() => this.User);

            // Each command's CanExecute reads User, so all of them are re-evaluated after it
            // changes.
            this.StartWatchingCommand.RaiseCanExecuteChanged();
            this.StopWatchingCommand.RaiseCanExecuteChanged();
            this.StartEmailCommand.RaiseCanExecuteChanged();
            this.StartConversationCommand.RaiseCanExecuteChanged();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance, so state from the previous user is
            // replaced in OnNavigatedTo.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.regionManager.Regions["RightMenuRegion"].ClearIfOutOfContext("UserActionsView", navigationContext);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Loading runs later at background dispatcher priority, while the actions menu below
            // is requested at once, before User is set.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    this.Initialize(navigationContext.Parameters["id"].ToString());
                    // Resetting to the first tab means neither heavy tab is built on arrival.
                    this.SelectedTabIndex = 0;

                    if (this.SelectedTabIndex == 2) this.OnPropertyChanged(() => this.LastConversations);
                    if (this.SelectedTabIndex == 1) this.OnPropertyChanged(() => this.UsersHierarchy);
                }));

            this.regionManager.Regions["RightMenuRegion"].RequestNavigate("UserActionsView");
        }
    }
}
