/*
 * Shows a set of users picked elsewhere and offers group actions on them. OnNavigatedTo takes a
 * list of user ids from the navigation parameters and loads the users through UserService. It
 * wraps each one in a UserVM from UserFactory and exposes them both as Users and through a
 * filterable, sortable list. Two commands act on the loaded Users: one opens or reuses a recent
 * contact for all of them and navigates to it, the other opens a mailto link with their addresses.
 * Arriving here also fills the right menu region with the group actions view, and leaving clears
 * it depending on the navigation context.
 */
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Infrastructure.Commands;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Unity;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class SelectedUsersVM : BindableBase, INavigationAware
    {
        private IRegionManager regionManager;

        private UserService userService;
        private ConversationService convService;
        private ConversationRepository repository;

        /// <summary>
        /// Built on the first successful load and refreshed in place afterwards, so bindings keep
        /// the same list object.
        /// </summary>
        public FilterableList<UserVM> Filterable { get; set; }
        public ObservableCollection<UserVM> Users { get; set; }

        public DelegateCommand StartGroupConversationCommand { get; set; }
        public DelegateCommand StartGroupEmailCommand { get; set; }

        public SelectedUsersVM(
            IRegionManager regionManager,
            UserService userService,
            ConversationService convService,
            ConversationRepository repository)
        {
            this.regionManager = regionManager;
            this.userService = userService;
            this.convService = convService;
            this.repository = repository;


            StartGroupConversationCommand = new DelegateCommand(StartGroupConversation);
            // The can-execute check depends on Users, so it is re-queried after each load in
            // OnNavigatedTo.
            StartGroupEmailCommand = new DelegateCommand(
                StartGroupEmail, 
                CanStartGroupEmail);

            // Registering with the global composite commands lets shared buttons run these
            // commands; it happens once per instance, in the constructor.
            GlobalCommands
                .StartGroupConversationCommand
                .RegisterCommand(StartGroupConversationCommand);
            GlobalCommands
                .OpenGroupEmailClientCommand
                .RegisterCommand(StartGroupEmailCommand);
        }

        private bool CanStartGroupEmail()
        {
            // False until Users is loaded and at least one user has a non-blank address.
            return Users != null && Users.Any(u => !string.IsNullOrWhiteSpace(u.Email));
        }

        private void StartGroupEmail()
        {
            try
            {
                IEnumerable<string> usersEmail = Users
                    .Where(u => !string.IsNullOrWhiteSpace(u.Email))
                    .Select(u => u.Email);

                // For example, users with "a@x" and "b@y" and one blank address give "a@x;b@y" and
                // the link "mailto:a@x;b@y".
                string emails = String.Join(";", usersEmail);

                // Hands the link to the shell, which opens whatever mail handler is registered for
                // mailto.
                Process.Start("mailto:" + emails);
            }
            catch { /* leave it like that, if some error occurs in mailto we end silently */ }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Whether the right menu region is cleared is decided by the helper from the
            // navigation context, with "GroupActionsViews" as the view it concerns.
            PrismHelper.ClearIfOutOfContext(
                regionManager.Regions["RightMenuRegion"],
                "GroupActionsViews",
                navigationContext);
        }

        private void StartGroupConversation()
        {
            // Users is null until OnNavigatedTo has loaded ids; until then there is nothing to start.
            if (Users == null)
                return;
            List<string> ids = Users.Select(u => u.Id).ToList();
            // One recent contact stands for the whole group; the repository returns an existing
            // one for these ids or adds a new one, and its id drives the navigation below.
            RecentContact recent = repository.AddRecentIfNotExists(ids);

            NavigationParameters p = new NavigationParameters();
            p.Add("recentId", recent.Id);
            regionManager.Regions["SubRegion"].RequestNavigate("RecentsListView",p);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The "as" cast gives null when the parameter is missing or not a string list; loading
            // is then skipped but the right menu is still shown.
            List<string> ids = navigationContext.Parameters["ids"] as List<string>;

            if (ids != null)
            {
                IEnumerable<ExtendedUser> users = userService.GetUsersByIds(ids);

                if (users != null)
                {
                    // Users is replaced with a new collection on each load instead of being edited
                    // in place.
                    Users = new ObservableCollection<UserVM>(users.ToList().ConvertAll(UserFactory.Instance.Create));

                    if (Filterable == null)
                    {
                        // The two names are UserVM property names the list works on; initial
                        // sorting is set on GroupNameFull.
                        Filterable = new FilterableList<UserVM>(Users, "GroupNameFull", "DisplayName");
                        Filterable.UpdateSorting("GroupNameFull", false);
                    }
                    else
                    {
                        Filterable.Refresh(Users);
                    }

                    // Filterable has no change notification of its own, so this raise makes
                    // bindings pick up a newly created list.
                    OnPropertyChanged(() => Filterable);
                    StartGroupEmailCommand.RaiseCanExecuteChanged();
                }
            }

            regionManager.Regions["RightMenuRegion"].RequestNavigate("GroupActionsViews");
        }
    }
}
