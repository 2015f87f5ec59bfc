/*
 * Presents one ExtendedUser to the views and carries the actions that can be taken on it. Most
 * properties read straight through to the wrapped user, while group names are worked out once in
 * the constructor from the user's organizational unit stack. A weak PropertyChanged subscription
 * on the user forwards status, status text, image and favorite changes, together with the display
 * texts derived from them. Conversation, conference and history commands are built in the
 * constructor and disabled for the signed-in user; conversation and conference add or reuse a
 * recent contact and navigate the "SubRegion" to the recents list. Favorite changes are pushed to
 * UserService.
 */
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Model.Users;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using Prism.Regions;
using System.Windows.Controls;
using Prism.Commands;
using Unity;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class UserVM : ParticipantVM, ISelectable, IDisposable
    {
        protected UserService service;
        protected ExtendedUser user;

        private RegionManager manager;
        private ConversationRepository convRepo;

        private bool isSelected;

        public string Description => user.Description;
        public override string DisplayName => user.DisplayName ?? "???";

        public string Email => user.Email;
        public string Title => user.Title;
        public CommunicatorGroup Group => user.Group;
        /// <summary>
        /// Null both when the user has no group list and when it is empty, so bindings see either
        /// null or a non-empty list.
        /// </summary>
        public List<EFUserGroup> Groups => user.Groups?.Any() == true ? user.Groups : null;
        public ObservableCollection<ExtendedOU> OUStack { get; set; }
        public ExtendedOU OU => user.OrganizationalUnit;
        public Guid? OUId => user.OrganizationalUnitId;
        public string GroupName { get; set; }
        public string GroupNameFull { get; set; }
        public string Initials => user.Initials;
        public string InitialsCustom => user.InitialsCustom;
        public string ManagerId => user.ManagerId;
        public bool IsNotMyself { get; set; }

        /// <summary>
        /// Read once from the application resources when the type is first used, so
        /// Application.Current must already exist.
        /// </summary>
        private static string FavoriteGroupName = (String)Application.Current.Resources["MyContacts"];

        public bool IsFavorite
        {
            get
            {
                return user.IsFavorite;
            }
            set
            {
                // Setting the flag also sends it to the service through the toggle method, so a
                // two-way binding both updates the view and saves the change.
                user.IsFavorite = value;
                OnPropertyChanged("IsFavorite");
                ToggleFavoritesCommandExecute();
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.SetProperty(ref isSelected, value); }
        }
        /// <summary>
        /// Prefers the user's own status text; otherwise the name of the matching available status,
        /// or "?" when none matches.
        /// </summary>
        public string BottomText => !string.IsNullOrEmpty(StatusText) ? StatusText : StatusInfo.AvalibleStatuses().FirstOrDefault(s => s.Value == Status)?.Name ?? "?";
        /// <summary>
        /// Same fallback as BottomText, but with the full organizational path first.
        /// </summary>
        public string GroupText => !string.IsNullOrEmpty(GroupNameFull) ? GroupNameFull : StatusInfo.AvalibleStatuses().FirstOrDefault(s => s.Value == Status)?.Name ?? "?";

        public string Name => user.Name;
        public string Office => user.Office;
        public string Phone => user.Phone;
        public string Phone2 => user.Phone2;
        public Status Status => user.Status;
        public string StatusText => user.StatusText;
        public string Id => user.UserId;
        public string WebPage => user.WebPage;
        public SolidColorBrush AccentColor => user.AccentColor;
        public BitmapImage Image => user.Image;

        public void NotiffyStatusChange() => RaisePropertyChanged(nameof(Status));

        public StatusInfo StatusLong => StatusInfo.Statuses[Status];

        public UserVM(UserService service)
        {
            this.service = service;
        }

        /// <summary>
        /// With a null user nothing is assigned, so the commands stay null and no handler is
        /// attached.
        /// </summary>
        public UserVM(ExtendedUser user, UserService service = null, ConversationRepository convRepo = null, RegionManager manager = null)
        {
            if (user != null)
            {
                this.service = service;

                this.user = user;
                this.convRepo = convRepo;
                this.manager = manager;
                // Compares against the signed-in user's id; with no service the left side is null,
                // so for a user with an id this is true.
                IsNotMyself = service?.GetMyself().UserId != Id;

                GroupName = (string) Application.Current.Resources["Undefined"];

                if (user.OuStack != null)
                {
                    OUStack = new ObservableCollection<ExtendedOU>(user.OuStack);
                    GroupName = user.GroupName;
                    // For example, units named "Sales" and "North" give "Sales/North"; without a
                    // stack GroupName stays the "Undefined" resource text and GroupNameFull stays
                    // null.
                    GroupNameFull = String.Join("/", OUStack.Select(s => s.Name));
                }

                ConversationHistoryCommand = new DelegateCommand(OpenHistory, () => IsNotMyself);
                OpenConversationCommand = new DelegateCommand(StartConversation, () => IsNotMyself);
                OpenConferenceCommand = new DelegateCommand(OpenConference, CanOpenConference);

                // A weak subscription lets the wrapped user raise events without keeping this view
                // model alive.
                WeakEventManager<ExtendedUser, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(this.user, "PropertyChanged", OnPropertyChanged);
            }
        }

        private bool CanOpenConference()
        {
            return 
                !SettingsService.Instance.Client.DisableVideoConferences &&
                IsNotMyself;
        }

        private void OpenConference()
        {
            // Reuses or creates the one-person recent contact; "startConference" asks the recents
            // view to begin a conference for it.
            RecentContact recent = convRepo.AddRecentIfNotExists(new List<string>() { Id });

            NavigationParameters p = new NavigationParameters();
            p.Add("recentId", recent.Id);
            p.Add("startConference", true);

            manager.Regions["SubRegion"].RequestNavigate("RecentsListView", p);
        }

        private void StartConversation()
        {
            RecentContact recent = convRepo.AddRecentIfNotExists(new List<string>() { Id });

            NavigationParameters p = new NavigationParameters();
            p.Add("recentId", recent.Id);
            manager.Regions["SubRegion"].RequestNavigate("RecentsListView", p);
        }

        private void OpenHistory()
        {
            service?.RequestHistory(user);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // BottomText and GroupText both fall back to the status name, so a status change must
            // refresh both; a status text change affects only BottomText.
            if (e.PropertyName == "Status")
            {
                OnPropertyChanged("Status");
                OnPropertyChanged("BottomText");
                OnPropertyChanged("GroupText");
            }
            if (e.PropertyName == "StatusText")
            {
                OnPropertyChanged("StatusText");
                OnPropertyChanged("BottomText");
            }
            if (e.PropertyName == "Image")
            {
                OnPropertyChanged("Image");
            }
            if (e.PropertyName == "IsFavorite")
            {
                OnPropertyChanged("IsFavorite");
            }
        }

        /// <summary>
        /// Each read of these properties builds a new command object.
        /// </summary>
        public ICommand DetailsCommand => new RelayCommand(DetailsCommandExecute, () => IsNotMyself);

        public ICommand ToggleFavoritesCommand => new RelayCommand(ToggleFavoritesCommandExecute, () => IsNotMyself);

        public ICommand AddToFavoritesCommand => new RelayCommand(() => { service.SetFavoriteAsync(user, true); }, AddToFavoritesCommandCanExecute);

        public ICommand RemoveFromFavoritesCommand => new RelayCommand(() => { service.SetFavoriteAsync(user, false); }, RemoveFromFavoritesCommandCanExecute);

        private void DetailsCommandExecute()
        {
            service?.RequestDetails(user);
        }

        
        private void ToggleFavoritesCommandExecute()
        {
            // Sends the current value of IsFavorite rather than flipping it.
            service.SetFavoriteAsync(user, IsFavorite);
        }
        private bool AddToFavoritesCommandCanExecute()
        {
            return !IsFavorite && IsNotMyself;
        }
        private bool RemoveFromFavoritesCommandCanExecute()
        {
            return IsFavorite && IsNotMyself;
        }

        /// <summary>
        /// Favorites map to the shared "MyContacts" resource text; every other user, in the
        /// viewer's group or not, yields GroupName.
        /// </summary>
        public string CustomGroup
        {
            get
            {
                // Custom favorites group
                if (IsFavorite == true)
                {
                    return FavoriteGroupName;
                }
                // Custom "My contacts" group
                else if (GroupName == service?.GetMyself().GroupName)
                {
                    return GroupName;
                }
                else
                {
                    return GroupName;
                }
            }
        }
        /// <summary>
        /// Follows the same checks as CustomGroup: 0 for favorites, 1 for the viewer's own group, 2
        /// for the rest.
        /// </summary>
        public int CustomGroupPriority
        {
            get
            {
                // Custom favorites group
                if (IsFavorite == true)
                {
                    return 0;
                }
                // Custom "My contacts" group
                else if (GroupName == service?.GetMyself().GroupName)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }

        /// <summary>
        /// Drops the references to the service and the wrapped user.
        /// </summary>
        public void Dispose()
        {
            service = null;
            user = null;
        }

        public DelegateCommand OpenConversationCommand { get; set; }

        public DelegateCommand ConversationHistoryCommand { get; set; }

        public DelegateCommand OpenConferenceCommand { get; private set; }
    }
}
