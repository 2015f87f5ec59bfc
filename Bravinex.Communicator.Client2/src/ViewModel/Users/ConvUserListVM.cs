/*
 * Drives a conversation-and-contacts list in which each row is either a user or an active
 * conversation. Navigating to the view rebuilds the rows from the user service and the active
 * conversations, then wraps them in a grouped, filterable view. Text from the user filter event
 * and newly started conversations both reapply the same filter predicate and grouping sort.
 * Selecting a row asks the right-hand region to show the active conversation, passing either the
 * conversation model or the chosen user's id. Event handlers are attached in the constructor,
 * before the lists exist, so each handler checks for null lists first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Common.Tools;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    /// <summary>
    /// Because IsNavigationTarget always returns true, Prism reuses this one instance for every
    /// navigation here, so OnNavigatedTo runs again on each visit.
    /// </summary>
    public class ConvUserListVM : BindableBase, INavigationAware
    {
        private ObservableCollection<IGroupItem> items;
        private FilterableList<IGroupItem> filterable;
        private IGroupItem selected;
        private ConversationService convService;
        private UserService userService;
        private RegionManager manager;
        private string userFilter;
        private ConversationRepository convRepo;

        public ObservableCollection<IGroupItem> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        public FilterableList<IGroupItem> Filterable
        {
            get { return filterable; }
            set { SetProperty(ref filterable, value); }
        }

        public IGroupItem Selected
        {
            get { return selected; }
            // SetProperty returns true only when the value really changes, so picking the row that
            // is already selected does not navigate again.
            set { if (SetProperty(ref selected, value)) NavigatedTo(this.selected); }
        }

        private void NavigatedTo(IGroupItem selected)
        {
            // A row that is neither kind still navigates, just with empty parameters.
            var navPars = new NavigationParameters();

            if (selected is RecentConversationVM)
            {
                var conversation = (selected as RecentConversationVM).GetModel();
                navPars.Add("conversation", conversation);
            }

            if (selected is RecentUserItemVM)
                navPars.Add("userIds", new List<string> { (selected as RecentUserItemVM).Id });

            manager.Regions["RightRegion"].RequestNavigate("ActiveConversationView", navPars);
        }

        public ConvUserListVM(ConversationService convService, ConversationRepository convRepo, UserService userService,
            RegionManager manager, IEventAggregator aggregator)
        {
            this.manager = manager;
            this.convService = convService;
            this.userService = userService;
            this.convRepo = convRepo;

            // Subscribing here, before any list exists, is why Filter and OnConversationStarted
            // can run while Filterable is still null.
            aggregator.GetEvent<UserFilterEvent>().Subscribe(Filter);
            convRepo.ConversationStarted += OnConversationStarted;
        }

        private void OnConversationStarted(ExtendedConversation conversation)
        {
            // Before the first navigation the lists do not exist yet; OnNavigatedTo builds them
            // from the active conversations.
            if (Items == null || Filterable == null)
                return;

            var vm = convMapper(conversation);
            Items.Add(vm);

            // When the selected user is the other party in the new two-person conversation, the
            // selection moves to the new conversation row, and the Selected setter navigates to
            // it.
            if (SelectedUserIsRecipient(conversation, Selected))
                Selected = vm;

            // Reapplying the filter hides that user's own row, because the filter now finds a
            // conversation with them.
            Filterable.SetFilter(filter);
            Filterable.UpdateSorting("GroupName", true);
        }

        private void Filter(UserFilter userFilter)
        {
            // The text is stored even when no list exists yet, so the next OnNavigatedTo applies
            // it.
            this.userFilter = userFilter.Text;
            if (Filterable == null)
                return;
            Filterable.SetFilter(filter);
            Filterable.UpdateSorting("GroupName", true);
        }

        private bool SelectedUserIsRecipient(ExtendedConversation conversation, IGroupItem selected)
        {
            if (!(selected is UserVM))
                return false;

            // Only a two-participant conversation that includes the selected user counts as a
            // one-to-one chat with them.
            return conversation.Participants != null
                   && conversation.Participants.Count == 2
                   && conversation.HasParticipant((selected as UserVM).Id);
        }

        private RecentConversationVM convMapper(ExtendedConversation conversation)
            => new RecentConversationVM(conversation, userService);

        private RecentUserItemVM userMapper(ExtendedUser user)
            => new RecentUserItemVM(user, userService);

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The user rows are mapped through userMapper, so every user becomes a
            // RecentUserItemVM.
            Items = new ObservableViewModelCollection<IGroupItem, ExtendedUser>(userService.GetUsers(), userMapper);
            Items.AddRange(convService.ActiveConversations.ToList()
                .ConvertAll(c => new RecentConversationVM(c, userService)));
            Filterable = new FilterableList<IGroupItem>(Items, "GroupName", "SortValue");
            Filterable.SetFilter(filter);
            Filterable.UpdateSorting("GroupName", true);

            // Opens the filter bar in the sub-menu; OnNavigatedFrom hands the same region and view
            // name to PrismHelper when leaving.
            manager.Regions["SubMenuRegion"].RequestNavigate("UserFilterView");
        }

        private bool filter(object arg)
        {
            if (arg is UserVM)
            {
                // With no search text, a user row shows only if no conversation with them exists,
                // and then only if they are a favorite or share the current user's group name.
                if (string.IsNullOrEmpty(userFilter))
                {

                    if (convRepo.GetByParticipants(new List<string> { (arg as UserVM).Id, userService.MyId }) != null)
                        return false;

                    if ((arg as UserVM).IsFavorite)
                        return true;

                    if ((arg as UserVM).GroupName == userService.GetMyself().GroupName)
                        return true;

                    return false;
                }
                else
                {
                    // With search text, conversation existence is ignored and any user whose
                    // display name contains the text, in any letter case, is shown.
                    return (arg as UserVM).DisplayName.Contains(userFilter, StringComparison.OrdinalIgnoreCase);
                }
            }
            else
            {
                // Every non-user row is read as a ConversationVM and shown only while IsActive is
                // true.
                if ((arg as ConversationVM).IsActive)
                    return true;

                return false;
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            PrismHelper.ClearIfOutOfContext(manager.Regions["SubMenuRegion"], "UserFilterView", navigationContext);
        }
    }
}
