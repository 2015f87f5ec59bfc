/*
 * Builds and runs the main navigation menu. The constructor adds the standard entries, each of
 * which navigates SubRegion to a list view, adds the calendar entry when it is enabled, and then
 * selects the first entry. Selecting a new entry runs its action; selecting the current one again
 * flips the menu flag, which is published through the MenuToggled event. UpdateSelectedCategory
 * moves the selection without running an action. The unread conversation count from
 * ConversationRepository sets a badge and the taskbar icon.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.Views;
using Bravinex.Communicator.Infrastructure.Events;
using static Bravinex.Communicator.Infrastructure.Events.MenuEvents;
using Bravinex.Communicator.Infrastructure.Service;
using MaterialDesignThemes.Wpf;
using System;
using System.Linq;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Events;
using System.Collections.ObjectModel;

using System.Windows.Controls;
using System.Windows.Markup;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Client2.ViewModel.Calendars;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Client2.ViewModel.Users;

namespace Bravinex.Communicator.Client2.ViewModel.Controls
{
    public class MainMenuVM : BindableBase
    {
        NavMenuItem selectedMenuItem;
        IEventAggregator aggregator;
        public ObservableCollection<NavMenuItem> Menus { get; set; }
        public AccountControlVM Account { get; set; }
        public NavMenuItem SelectedMenuItem
        {
            get => selectedMenuItem;
            set
            {
                // A different item runs its action and, if the flag is false, flips it to true;
                // selecting the same item again only flips the flag. With an empty menu, the
                // initial null selection equals the null field, so it only toggles.
                if (selectedMenuItem != value)
                {
                    selectedMenuItem = value;
                    OnMenuSelected(value);

                    if (!menuToggled)
                        ToggleMenu();
                }
                else ToggleMenu();
            }
        }

        /// <summary>
        /// Starts true, so the initial selection in the constructor runs the first entry's action
        /// without toggling.
        /// </summary>
        private bool menuToggled = true;
        public DelegateCommand MenuToggleCommand { get; private set; }

        private void OnMenuSelected(NavMenuItem menu)
        {
            try
            {
                // Exceptions from the action, including a null MenuAction, are swallowed, so a
                // failing entry cannot break selection.
                menu?.MenuAction.Invoke();
            }
            catch { /* Menu action crash prevent */ }
        }

        void ToggleMenu()
        {
            menuToggled = !menuToggled;
            // The new flag value is the payload of the published event.
            aggregator.GetEvent<MenuEvents.MenuToggled>().Publish(menuToggled);
        }

        public MainMenuVM(MenuService service, RegionManager manager, SettingsService settings, ConversationRepository conversationRepo, IEventAggregator aggregator, NavMenuItem[] registredMenus, AccountControlVM account)
        {
            this.aggregator = aggregator;
            Account = account;

            MenuToggleCommand = new DelegateCommand(() =>
            {
                ToggleMenu();
            });

            aggregator.GetEvent<UpdateSelectedCategory>().Subscribe(OnNavigatedProgramatically);

            if (conversationRepo != null)
                conversationRepo.UnreadedConversationCountChanged += OnUnreadedCountChanged;

            // Menus and the service share the same collection object.
            Menus = service.Menus;

            var qAllUsers = new NavigationParameters();
            // NavigationParameters' ToString gives a query string, so the contacts view is
            // requested with filter All added to its name.
            qAllUsers.Add("filter", "All");

            var qGroup = new NavigationParameters();
            qGroup.Add("filter", "Group");

            var qFavorites = new NavigationParameters();
            qFavorites.Add("filter", "Fav");
            if (manager != null)
            {
                service.Add(
                    (string)Application.Current.Resources["AllContacts"],
                    () => { manager.Regions["SubRegion"].RequestNavigate($"UserListView{qAllUsers?.ToString() }"); },
                    PackIconKind.AccountMultiple);

                service.Add(
                    (string)Application.Current.Resources["Recents"],
                    () => { manager.Regions["SubRegion"].RequestNavigate($"RecentsListView"); },
                    PackIconKind.History);

                // A missing Client section counts as enabled, because null is not equal to true;
                // only an explicit true hides the archive entry.
                if (settings.Client?.DisableConversationHistory != true) 
                service.Add(
                    (string)Application.Current.Resources["ConversationArchive"],
                    () => { manager.Regions["SubRegion"].RequestNavigate($"ConversationListView"); },
                    PackIconKind.ArchiveSearchOutline);

                service.Add(
                    (string)Application.Current.Resources["Statements"],
                    () => { manager.Regions["SubRegion"].RequestNavigate($"StatementListView"); },
                    PackIconKind.NoteText);
                // Only CalendarMenuItem entries from the registered menus are added, and only when
                // the calendar is not disabled; other registered entries are skipped.
                foreach (var menu in registredMenus)
                {
                    if (menu is CalendarMenuItem)
                    {
                        if (settings.Client?.DisableCalendar != true)
                            service.Add(menu);
                    }

                }
                // Sets the badge once at startup, so it matches the current unread count before
                // any change event arrives.
                OnUnreadedCountChanged(conversationRepo.UnreadedConversationCount);
                // The first entry (all contacts) is chosen at the start, so its list shows after login.
                SelectedMenuItem = Menus.FirstOrDefault();
            }

            RaisePropertyChanged(nameof(Menus));
        }

        private void OnNavigatedProgramatically(MenuId menuId)
        {
            // The value is written to the backing field, so the item's action does not run and the
            // menu is not toggled. The calendar's entry is found by its type, as the entries before
            // it depend on the settings; the other MenuIds are indexes into Menus.
            selectedMenuItem = menuId == MenuId.Calendar ? Menus.OfType<CalendarMenuItem>().FirstOrDefault() : Menus[(int)menuId];
            // Raising the notification makes bound controls show the new item, even though the
            // setter was bypassed.
            OnPropertyChanged(() => SelectedMenuItem);
        }

        private void OnUnreadedCountChanged(int value)
        {
            // The badge goes on the second entry of Menus.
            Menus[1].BadgeCount = value;
            // Invoke runs the taskbar update on the UI thread and waits for it; the icon changes
            // only when the application's main window is a MainWindow.
            Application.Current.Dispatcher.Invoke(() =>
            {
                (Application.Current?.MainWindow as MainWindow)?.UpdateTaskbarIcon(value > 0);
            });
        }
    }

    /// <summary>
    /// Subclass with a parameterless constructor that replaces Menus with four sample entries that
    /// have icons but no actions.
    /// </summary>
    public class MainMenuVM_DT : MainMenuVM
    {
        public MainMenuVM_DT() : base(new MenuService(), null, null, null, null, null, null)
        {
            Menus = new ObservableCollection<NavMenuItem>();
            Menus.Add(new NavMenuItem("test 1", null) { Icon = PackIconKind.BatteryPositive });
            Menus.Add(new NavMenuItem("test 2", null) { Icon = PackIconKind.Menu });
            Menus.Add(new NavMenuItem("test 3", null) { Icon = PackIconKind.NoteText });
            Menus.Add(new NavMenuItem("test 5", null) { Icon = PackIconKind.CloudSearch });
        }
    }
}
