/*
 * Turns conversation, presence, conference and calendar signals into desktop toasts, window
 * flashes and sounds. Handlers are attached once in the constructor: repository confirmation
 * requests, watched-user status changes, conference invitations, received messages and
 * upcoming-appointment counts. Work that touches WPF is marshalled through
 * ThreadContext.RunOnUIThread at background priority, and the presence and message handlers first
 * wait for the workstation to be unlocked. A confirmed message toast navigates "SubRegion" to the
 * conversation, while an invitation toast, if confirmed, starts the conference. Toast lifetimes
 * come from the millisecond constants at the top of the class.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.Tools;
using Bravinex.Communicator.Client2.ViewModel.Calendars;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Notification;
using Bravinex.Communicator.Client2.Views.Calendars;
using Bravinex.Communicator.Client2.Views.Notification;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Model.Settings;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Events;
using Prism.Regions;
using Window = System.Windows.Window;

namespace Bravinex.Communicator.Client2.Controller
{
    public class NotificationController
    {
        /// <summary>
        /// Lifetime of a status or message toast in milliseconds, five seconds.
        /// </summary>
        public const int TIMEOUT = 5000;
        /// <summary>
        /// Conference toast lifetime: 2 * 60 * 60 * 1000 = 7,200,000 ms, that is two hours, so an
        /// invitation stays up until answered or long ignored.
        /// </summary>
        public const int CONFERENCE_TIMEOUT = 2 * 60 * 60 * 1000;
        /// <summary>
        /// Five seconds, in milliseconds.
        /// </summary>
        public const int MIN_TIME_BETWEEN_SAME_CONVERSATION_NOTIFICATION = 5000;

        private ConversationRepository conversationRepo;
        private RegionManager manager;
        private IEventAggregator eventAggregator;
        private NotificationService notifications;
        private OtherSettings settings;
        private UserService userService;
        private UserWatcherService userWatcher;
        private AccountService accounts;
        private ConferenceService2 conferenceService;
        private CalendarService calendarService;

        public NotificationController(IEventAggregator agregator, RegionManager manager,
                                        ConversationRepository conversationRepo,
                                        ConferenceService2 conferenceService,
                                        UserService userService, UserWatcherService userWatcher,
                                        SettingsService settings, NotificationService notificationService,
                                        AccountService accountService, CalendarService calendarService, CalendarWatcher watcher,
            ServiceClient client)
        {
            this.manager = manager;
            eventAggregator = agregator;
            this.conversationRepo = conversationRepo;
            this.userService = userService;
            this.userWatcher = userWatcher;
            // Only the Others section of the settings service is kept; sound switches and sound
            // paths are read from it on each event, so later changes apply.
            this.settings = settings.Others;
            this.conferenceService = conferenceService;
            this.calendarService = calendarService;
            notifications = notificationService;
            accounts = accountService;
            conversationRepo.UserConfirmedNotification += ConversastionNotificationChanged;
            userWatcher.StatusChanged += WatchedUserStatusChanged;
            // Delivered on the publisher thread because OnInvitedToConference marshals to the UI
            // thread itself; the task it returns is discarded by this lambda.
            agregator.GetEvent<ConferenceStartedEvent>().Subscribe((t) =>
            {
                OnInvitedToConference(t);
            }, ThreadOption.PublisherThread);
            agregator.GetEvent<MsgRecievedEvent>().Subscribe(OnMessageRecieved, ThreadOption.UIThread);
            watcher.UpcomingCountChanged += Watcher_UpcomingCountChanged;
        }

        /// <summary>
        /// Runs only for a positive count. A null appointment list passes the guard, because
        /// null?.Any() == false evaluates to false; only an empty list returns early.
        /// </summary>
        private void Watcher_UpcomingCountChanged(object sender, int e)
        {
            if (e > 0)
            {
                var incomingAppointments = calendarService.GetUpcomingAppointments();
                if (incomingAppointments?.Any() == false)
                {
                    return;
                }

                ThreadContext.RunOnUIThread(() =>
                {
                    // At most one appointments window: a new one is shown unactivated and flashed
                    // three times, and the sound plays only in that case; an already open window
                    // instead gets a fresh view model with the new list.
                    if (!WindowTools.IsWindowOpen<IncomingAppointmentsWindow>())
                    {
                        var window = new IncomingAppointmentsWindow(
                            new IncomingAppointmentsViewModel(incomingAppointments, eventAggregator, calendarService));
                        // Not activated, so the window appears without taking focus from what the
                        // user is typing in.
                        window.ShowActivated = false;
                        window.Show();
                        WindowFlasher.FlashWindow(window, 3, false);
                        if (settings.AppointmetSoundEnabled)
                            notifications.PlaySound(settings.AppointmetSoundPath, false);
                    }
                    else
                    {
                        var window = Application.Current.Windows.OfType<IncomingAppointmentsWindow>().FirstOrDefault();
                        if (window != null)
                            window.DataContext = new IncomingAppointmentsViewModel(incomingAppointments,
                                eventAggregator, calendarService);
                    }
                }, DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Plays the call sound if enabled, shows a conference toast for the invitee's author, and
        /// starts the conference when the user confirms. The result is the confirmation flag, or
        /// false when no confirmation object was obtained.
        /// </summary>
        private async Task<bool> OnInvitedToConference(ConversationUser confUser)
        {
            TaskbarNotification notification = null;
            INotificationConfirmation confirmation = null;
            MediaPlayer player = null;

            await ThreadContext.RunOnUIThread(async () =>
            {
                try
                {
                    if (settings.CallSoundEnabled)
                    {
                        // The player is kept so that the finally block can stop the ringing
                        // however the toast ends.
                        player = notifications.PlaySound(settings.CallSoundPath, true);
                    }

                    var user = userService.GetUser(confUser.UserId);
                    var userVM = UserFactory.Instance.Create(user);

                    notification = new TaskbarNotification(new ConferenceNotificationView(),
                        new ConferenceNotification(userVM),
                        CONFERENCE_TIMEOUT);

                    confirmation = await notification.Show();

                    if (confirmation.Confirmed)
                    {
                        // The conversation id doubles as the conference room identifier passed to
                        // Start.
                        conferenceService.Start(confUser.ConversationId.ToString());
                    }
                }
                finally
                {
                    // Runs even if GetUser or Show throws, so a failed invitation never leaves the
                    // call sound running.
                    player?.Stop();
                }
            }, DispatcherPriority.Background);

            return confirmation?.Confirmed ?? false;
        }

        /// <summary>
        /// System messages are ignored; otherwise the main window flashes only when it is inactive
        /// or minimized, so a user looking at the window gets no flash.
        /// </summary>
        private void OnMessageRecieved(ConversationMessage c)
        {

            if (conversationRepo.IsSystemMessage(c.Message))
                return;

            if (!Application.Current.MainWindow.IsActive ||
                Application.Current.MainWindow.WindowState == WindowState.Minimized)
                Flash();
        }

        /// <summary>
        /// Waits for the workstation unlock first, so status toasts raised while locked appear
        /// after unlock instead of while nobody sees them.
        /// </summary>
        private async void WatchedUserStatusChanged(string userId, Status status)
        {
            await accounts.WaitWindowsUnlocked();

            var user = userService.GetUser(userId);
            // The new status is written onto the user object before the view model is built, so
            // the toast shows the changed status.
            user.Status = status;

            var userVM = UserFactory.Instance.Create(user);

            var view = new StatusNotificationView();
            var viewModel = new StatusNotification(userVM, userWatcher);

            var notification = new TaskbarNotification(view, viewModel, TIMEOUT);
            await notification.Show();
        }

        /// <summary>
        /// Called by the repository when a conversation needs the user's attention. When required
        /// is false it returns null at once; otherwise it flashes, optionally plays the message
        /// sound, shows a toast for the last message and returns the user's confirmation.
        /// </summary>
        private async Task<INotificationConfirmation> ConversastionNotificationChanged(
                                            ExtendedConversation conv, bool required)
        {
            if (!required)
                return null;

            TaskbarNotification notification = null;
            MediaPlayer player = null;
            INotificationConfirmation confirmation = null;

            await accounts.WaitWindowsUnlocked();

            Flash();

            var lastMsg = conv.Messages?.LastOrDefault();

            if (settings.MessageSoundEnabled)
            {
                // The synchronous RunOnUIThread overload returns the player so the sound can be
                // stopped once the toast closes.
                player = ThreadContext.RunOnUIThread(() =>
                {
                    return notifications.PlaySound(settings.MessageSoundPath, false);
                }, DispatcherPriority.Background);
            }

            await ThreadContext.RunOnUIThread(async () =>
            {
                ConfirmableNotification notificationViewModel = null;
                UserControl view = null;
                var user = userService.GetUser(lastMsg.AuthorId);

                // Chooses the toast by message type: file downloads get the file view, invitations
                // get an invitation view model on the message view, and anything else becomes a
                // plain message toast.
                if (lastMsg is DownloadFileMessage)
                {
                    notificationViewModel = new FileNotification(lastMsg, user?.DisplayName);
                    view = new FileNotificationView();
                }
                else if (lastMsg is InvitationMessage)
                {
                    notificationViewModel = new InvitationNotification(lastMsg, user?.DisplayName);
                    view = new MessageNotificationView();
                }
                else
                {
                    notificationViewModel = new MessageNotification(lastMsg, user?.DisplayName);
                    view = new MessageNotificationView();
                }

                notification = new TaskbarNotification(view, notificationViewModel, TIMEOUT);
                confirmation = await ShowNotificationAsync(notification);
                player?.Stop();

                // A confirmation made by the system while the main window is hidden from the
                // taskbar brings the taskbar icon back and flashes it, so the conversation is not
                // lost from sight.
                if (confirmation?.ConfirmedBySystem == true && (Application.Current.MainWindow as MainWindow).TaskbarVisible == false)
                {
                    (Application.Current.MainWindow as MainWindow).ShowIconInTaskbar();
                    Flash();
                }

                // The open conversation is refreshed only when the message came from someone else
                // and a selected active conversation has the same participants.
                var isMessageFromUserItself = conv.Author.UserId == userService.MyId;
                var ids = conv.Participants.Select(p => p.UserId);
                var selectedConversation = conversationRepo.ActiveConversations
                    .FirstOrDefault(c => c.IsSelected && c.HasSameParticipants(ids));
                var shouldRefreshConversation = !isMessageFromUserItself && selectedConversation != null;

                // A user click activates the main window and opens the conversation; otherwise a
                // matching open conversation is reloaded, for example id 42 gives
                // "RecentsListView?id=42&refresh=true". Confirmation wins, so both never happen.
                if (confirmation?.Confirmed == true)
                {
                    (Application.Current.MainWindow as MainWindow).ActivateWindow();
                    manager.Regions["SubRegion"].RequestNavigate($"RecentsListView?id={conv.ConversationId}");
                }
                else if (shouldRefreshConversation)
                {
                    manager.Regions["SubRegion"].RequestNavigate($"RecentsListView?id={conv.ConversationId}&refresh=true");
                }

            }, DispatcherPriority.Background);

            return confirmation;
        }

        /// <summary>
        /// Public wrapper that shows the toast and hands back the confirmation it produces.
        /// </summary>
        public async Task<INotificationConfirmation> ShowNotificationAsync(TaskbarNotification notification)
        {
            return await notification.Show();
        }

        /// <summary>
        /// Static so other code can flash the main window without holding the controller; the flash
        /// is queued on the UI thread at background priority and repeats three times.
        /// </summary>
        public static void Flash()
        {
            ThreadContext.RunOnUIThread(() =>
            {
                WindowFlasher.FlashWindow(Application.Current.MainWindow, 3, true);
            }, DispatcherPriority.Background);
        }
    }
}
