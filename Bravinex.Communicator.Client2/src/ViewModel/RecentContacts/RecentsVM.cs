/*
 * Keeps the recent-contacts list and drives the "RightRegion" to the conversation a user picks. It
 * wraps the repository's RecentInteractions in RecentContactVM items and, on the first navigation
 * here, builds a sorted, text-filterable view over them. An entry gets selected through the
 * Selected setter, through navigation parameters, through a conversation the current user starts,
 * or through a user selection coming back from StartConversationView tagged with this class's
 * request id. Each selection opens ActiveConversationView with the entry's contact ids. Repository
 * and service events are attached in the constructor, and Dispose detaches them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Commands;
using static Bravinex.Communicator.Infrastructure.Events.MenuEvents;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using System.Windows.Threading;

namespace Bravinex.Communicator.Client2.ViewModel.RecentContacts
{
    public class RecentsVM : BindableBase, INavigationAware, IDisposable
    {
        /// <summary>
        /// The request id travels with the StartConversationView navigation, and the
        /// SelectedUsersEvent subscription filters on it, so StartNewConversation only receives
        /// selections that began here.
        /// </summary>
        private const string USER_SELECTION_INTENTION = "startConversationFromRecents";
        private ConversationRepository repository;
        private UserService service;
        private RegionManager regionManager;
        private RecentContactVM selected;
        private string searchText;
        private ConversationService conversationService;
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Mirrors repository.RecentInteractions as view models; all id lookups and the Filterable
        /// source read from this collection.
        /// </summary>
        private ObservableViewModelCollection<RecentContactVM, RecentContact> VMCollection { get; set; }
        public ObservableCollection<RecentContactVM> Recents { get; set; }
        public FilterableList<RecentContactVM> Filterable { get; set; }

        public DelegateCommand StartConversationCommand { get; set; }
        public DelegateCommand ResetCommand { get; set; }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (SetProperty(ref searchText, value))
                {
                    // Filterable is null until the first OnNavigatedTo. Changing SearchText before
                    // then applies no filter.
                    FilterChanged(value);
                }
            }
        }

        /// <summary>
        /// A non-null value navigates at once; null, as set in OnNavigatedFrom, only clears the
        /// selection.
        /// </summary>
        public RecentContactVM Selected
        {
            get { return selected; }
            set
            {
                SetProperty(ref selected, value);
                selected = value;
                if (value != null)
                {
                    NavigateTo(selected);
                }
            }
        }

        /// <summary>
        /// Offers the ids of every user from UserService as candidates and tags the request so the
        /// chosen users come back through SelectedUsersEvent.
        /// </summary>
        public void AddConversation()
        {
            List<string> ids = service.GetUsers().Select(u=>u.UserId).ToList();
            
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("ids", ids);
            parameters.Add("requestId", USER_SELECTION_INTENTION);
            regionManager.Regions["RightRegion"].RequestNavigate("StartConversationView", parameters);
        }

        /// <summary>
        /// The optional flags are added only when true, so when a key is absent the flag is false.
        /// </summary>
        private void NavigateTo(RecentContactVM selected, bool startConference = false, bool refreshOnly = false)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("userIds", selected.Recent.Contacts.Select(c=>c.UserId).ToList());
            if (startConference)
            {
                parameters.Add("startConference", startConference);
            }
            if(refreshOnly)
            {
                parameters.Add("refreshOnly", refreshOnly);
            }
            regionManager.Regions["RightRegion"].RequestNavigate("ActiveConversationView",parameters);
        }

        public RecentsVM(ConversationRepository repository, ConversationService conversationService, UserService service, RegionManager regionManager, IEventAggregator aggregator)
        {
            this.repository = repository;
            this.service = service;
            this.conversationService = conversationService;
            this.regionManager = regionManager;
            eventAggregator = aggregator;
            Recents = new ObservableCollection<RecentContactVM>();
            VMCollection = new ObservableViewModelCollection<RecentContactVM, RecentContact>(repository.RecentInteractions, c => new RecentContactVM(c, service));
            StartConversationCommand = new DelegateCommand(AddConversation);
            ResetCommand = new DelegateCommand(()=>SearchText = "");
            // The subscription runs on the UI thread, does not keep this subscriber alive, and
            // passes only messages whose RequestId matches.
            eventAggregator.GetEvent<SelectedUsersEvent>().Subscribe(StartNewConversation,ThreadOption.UIThread,false, v=>v.RequestId==USER_SELECTION_INTENTION);
            repository.ConversationStarted += OnConversationStarted;
            repository.MessageReceived += OnConversationMessageReceived;
            // A repository start and a service-created conversation both go to the same handler.
            conversationService.CreatedConversation += OnConversationStarted;
        }

        private void OnConversationMessageReceived(Message message)
        {
            // The event may arrive off the UI thread, so the refresh is posted to the dispatcher
            // at background priority.
            ThreadContext.RunOnUIThread(() =>
            {
                // Does nothing if a message arrives before the first navigation has created Filterable.
                Filterable?.Refresh(null);
            }, DispatcherPriority.Background);
        }

        private void OnConversationStarted(ExtendedConversation conversation)
        {
            // The search is cleared first so the started conversation's entry is not hidden by a
            // filter.
            SearchText = "";
            RecentContactVM vm = VMCollection.FirstOrDefault(c => c.LastConversation?.Id == conversation.ConversationId);
            if (vm != null)
            {
                // Only conversations authored by the current user change the selection and
                // navigate; ones started by others leave it as is.
                if (conversation.Author.UserId == service.MyId)
                {
                    Selected = vm;
                }
            }
        }

        public void Dispose()
        {
            // Unsubscribes the repository and service handlers.
            eventAggregator.GetEvent<SelectedUsersEvent>().Unsubscribe(StartNewConversation);
            repository.ConversationStarted -= OnConversationStarted;
            repository.MessageReceived -= OnConversationMessageReceived;
            conversationService.CreatedConversation -= OnConversationStarted;
            // After Dispose, Recents and Filterable are null, and FilterChanged's null check makes
            // later SearchText changes harmless.
            Recents = null;
            VMCollection.Unsubscribe();
            Filterable = null;
        }

        private void StartNewConversation(SelectedUsersMessage message)
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("userIds", message.Users);
            // Returns the recent for this user set, creating it when none exists.
            RecentContact recent = repository.AddRecentIfNotExists(message.Users);
            RecentContactVM vm = VMCollection.FirstOrDefault(v => v.Id == recent.Id);
            if (vm != null)
            {
                Selected = vm;
            }
            // This navigation runs whether or not a matching view model exists yet, so the chosen
            // users are shown either way.
            regionManager.Regions["RightRegion"].RequestNavigate("ActiveConversationView",parameters);
        }

        private void FilterChanged(string text)
        {
            // Each change replaces the whole filter with a closure over the new text.
            Filterable?.SetFilter(recent => RecentFilter(recent, text));
        }

        /// <summary>
        /// Entries without a Participant are hidden whenever any filter is set, even the empty one
        /// set by ResetCommand. Matching ignores case: the text "ann" matches "Anna".
        /// </summary>
        private bool RecentFilter(object recent, string text)
        {
            ParticipantVM participant = (recent as RecentContactVM).Participant;
            if (participant == null)
            {
                return false;
            }
            return participant.DisplayName.Contains(text, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Prism reuses this one instance for every navigation to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Selected = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Tells the menu to highlight the Recents category.
            eventAggregator.GetEvent<UpdateSelectedCategory>().Publish(MenuId.Recents);
            var sortings = new List<Sorting>()
            {
                new Sorting("LastStarted",true)
            };

            // Filterable is created only once, with a single sorting on LastStarted; later
            // navigations reuse it.
            if (Filterable == null)
            {
                Filterable = new FilterableList<RecentContactVM>(VMCollection, sortings: sortings);
                RaisePropertyChanged("Recents");
                RaisePropertyChanged("Filterable");
            }
            var id = navigationContext.Parameters["id"];
            // "refresh" counts as set when the key is present, whatever its value.
            bool refreshOnly = navigationContext.Parameters.Any(p => p.Key == "refresh");
            if (id != null)
            {
                // The "id" value is a conversation id; int.Parse throws if it is not numeric.
                int idvalue = int.Parse(id.ToString());
                // Entries with a null LastConversation never match.
                RecentContactVM c = VMCollection.FirstOrDefault(s => s.LastConversation?.Id == idvalue);
                // Without "refresh", the Selected setter notifies the view and navigates. With
                // "refresh", or with no match, the field is written directly with no notification.
                // Example: id=42, "refresh" present, and an entry whose LastConversation.Id is 42:
                // the entry is stored silently and NavigateTo runs with refreshOnly true.
                if (c != null && !refreshOnly)
                {
                    Selected = c;
                }
                else
                {
                    this.selected = c;
                    if (c != null)
                    {
                        NavigateTo(selected, refreshOnly: refreshOnly);
                    }
                }
            }
            var recent = navigationContext.Parameters["recentId"];
            if(recent != null)
            {
                // "recentId" matches the entry's own Id, not a conversation id.
                int idvalue = int.Parse(recent.ToString());
                RecentContactVM c = VMCollection.FirstOrDefault(s => s.Id == idvalue);
                if (c != null)
                {
                    // The field is set directly so the setter does not navigate without the
                    // conference flag; PropertyChanged is raised afterwards.
                    this.selected = c;
                    // Only the presence of "startConference" matters; its value is ignored.
                    bool startConf = navigationContext.Parameters["startConference"] != null;
                    NavigateTo(selected,startConf);
                    RaisePropertyChanged("Selected");
                }
            }
        }
    }
}
