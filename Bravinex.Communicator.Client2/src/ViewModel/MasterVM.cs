/*
 * Drives the main window's top-level state by reacting to the service client's login, logout,
 * connection-loss and restore events. Each of these swaps the signed-in user, the window title or
 * the view shown in "MainRegion". Statements and welcome messages, whether pending at login or
 * arriving later, become confirmation dialogs raised through Prism interaction requests, and
 * important statements come back until confirmed. Commands bound by the view change the user's
 * status, log out, close the app and bring the window forward. All event subscriptions are made in
 * the constructor, so events raised before this instance exists are missed.
 */
using Bravinex.Communicator.Client2.Controller;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.Tools;
using Bravinex.Communicator.Client2.ViewModel.Conferences;
using Bravinex.Communicator.Client2.ViewModel.Statements;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Client2.ViewModel.WelcomeMessages;
using Bravinex.Communicator.Client2.Views.Conference;
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel
{
    public class MasterVM : BindableBase, INavigationAware
    {
        private readonly RegionManager regionManager;
        private UserVM mySelf;
        public UserVM MySelf { get { return mySelf; } set { SetProperty(ref mySelf, value); } }
        UserService userService;
        ServiceClient client;
        AccountService account;
        string windowsTitle;
        public string WindowsTitle
        {
            get { return windowsTitle; }
            set { SetProperty(ref windowsTitle, value); }
        }
        bool trayVisible;

        public InteractionRequest<StatementConfirmation> StatementConfirmationRequest { get; set; }
        public InteractionRequest<WelcomeMessageConfirmation> WelcomeMessageConfirmationRequest { get; set; }
        StatementService statementService;
        SettingsService settings;
        NotificationService notificationService;
        UserFactory userFactory;
#region Commands
        /// <summary>
        /// Whether this can run depends on MySelf and its Status, so it is re-queried through
        /// RaiseCanExecuteChanged whenever either changes.
        /// </summary>
        public DelegateCommand<Status?> ChangeStatusCommand { get; set; }
        public DelegateCommand ActivateCommand { get; set; }
        public DelegateCommand CloseCommand { get; private set; }
        public ICommand LogoutCommand { get; private set; }

        #endregion

        public MasterVM(RegionManager manager, EventAggregator aggregator, ServiceClient client, UserService userService, SettingsService settings, AccountService account, ConversationRepository convRepo,
            StatementService statementService, NotificationService notificationService, UserFactory userFactory) : base()
        {
            this.regionManager = manager;
            this.userService = userService;
            this.client = client;
            this.account = account;
            this.settings = settings;
            this.statementService = statementService;
            this.notificationService = notificationService;
            this.userFactory = userFactory;

            StatementConfirmationRequest = new InteractionRequest<StatementConfirmation>();
            WelcomeMessageConfirmationRequest = new InteractionRequest<WelcomeMessageConfirmation>();

            ChangeStatusCommand = new DelegateCommand<Status?>(RequestStatusChange, CanChangeStatus);
            ActivateCommand = new DelegateCommand(ActivateWindow);

            TrayVisible = true;

            // Before login the title carries the short program version; OnUserLogin replaces it
            // with the user's display name and OnUserLogout resets it.
            WindowsTitle = "Bravinex Communicator (" + ProgramInfo.GetProgramVersionShort() + ")";
            client.OnServicesLoaded += OnUserLogin;
            client.OnLogedOut += OnUserLogout;
            client.OnConnectionLost += OnConnectionLost;
            client.OnConnectionRestoreEnded += OnEndedRestoreConnection;
            statementService.StatementRecieved += HandleStatement;
            // Lets the conversation repository ask whether the main window's taskbar entry is
            // visible; the property belongs to the window, so it is read on the UI thread.
            convRepo.TaskbarIconVisible += () =>
            {
                return ThreadContext.RunOnUIThread(() => ((MainWindow)Application.Current.MainWindow).TaskbarVisible);
            };

            LogoutCommand = new RelayCommand(Logout, CanLogout);

            // The server logout comes first, and any error is ignored so a lost connection cannot
            // block closing. Then the open conference view model, if there is one, is disposed
            // before the window is forced shut. With no client settings loaded, closing is
            // allowed.
            CloseCommand = new DelegateCommand(async () =>
            {
                try
                {
                    await client.CallAsync(c => c.Logout());
                }
                catch
                {

                }
                var conferenceWindow = RightRegionController.conferenceWindow2;
                var cvm = conferenceWindow?.DataContext as ConferenceVM2;
                cvm?.Dispose();
                ((MainWindow)Application.Current.MainWindow).ForceClose();
            }, () => settings.Client?.AllowClose ?? true);

            // Another client instance taking over the session ends this one; the logout runs on
            // the UI thread with the OtherLocation reason.
            aggregator.GetEvent<SessionTerminatedEvent>().Subscribe((e) =>
            {
                LogTools.Logger.LogMessage("Logging out because another client instance");
                ThreadContext.RunOnUIThread(() =>
                {
                    Bootstraper.Instance.Logout(true, ServiceClient.LogoutReason.OtherLocation);
                });
            });
        }

        /// <summary>
        /// A failed restore logs out with NetworkDisconnection; a successful one also logs out, as
        /// Manual, so the session is rebuilt from a fresh login. A changed session (the server was
        /// restarted) logs out with ServerRestart, so the user signs in again.
        /// </summary>
        private void OnEndedRestoreConnection(ServiceClient.ConnectionRestoreResult restoreResult)
        {
            if(restoreResult == ServiceClient.ConnectionRestoreResult.Fail)
            {
                Bootstraper.Instance.Logout(false, ServiceClient.LogoutReason.NetworkDisconnection);
            }
            else if (restoreResult == ServiceClient.ConnectionRestoreResult.Success)
            {
                Bootstraper.Instance.Logout(true, ServiceClient.LogoutReason.Manual);
            }
            else if (restoreResult == ServiceClient.ConnectionRestoreResult.FailedSessionChanged)
            {
                // Only this branch is marshalled to the UI thread; the other two call Logout on
                // whichever thread raised the event, and any other result does nothing.
                ThreadContext.RunOnUIThread(() => Bootstraper.Instance.Logout(true, ServiceClient.LogoutReason.ServerRestart));
            }
        }

        private bool CanLogout()
        {
            // With no client settings loaded, logout stays disabled, while CloseCommand's check
            // defaults to allowed.
            return settings.Client?.AllowLogout ?? false;
        }

        /// <summary>
        /// Order matters: the server is told first, with errors ignored, then the local session is
        /// torn down and the connection view is shown. Only after that does the client's own Logout
        /// run on a worker thread, so it does not hold up the UI.
        /// </summary>
        private async void Logout()
        {
            try
            {
                client.Call(c => c.Logout());
            }
            catch
            {

            }
            Bootstraper.Instance.Logout(true, ServiceClient.LogoutReason.Manual);
            regionManager.Regions["MainRegion"].RequestNavigate("ConnectionView");

            await Task.Run(() => client.Logout());
        }

        private void HandleStatements(List<Statement> statements)
        {
            // A null list is skipped; each statement goes through the same filter and dialog path
            // as one that arrives live.
            statements?.ForEach(HandleStatement);
        }
        /// <summary>
        /// Static and shared by every instance, so only one handler at a time looks up an author
        /// and raises a statement dialog.
        /// </summary>
        static SemaphoreSlim notificationLimiter = new SemaphoreSlim(1);

        /// <summary>
        /// Serves both live statements from StatementRecieved and pending ones at login. Example:
        /// if today is the 10th, a statement published at 23:00 on the 10th passes because that is
        /// before midnight of the 11th, while one expiring on the 9th is dropped.
        /// </summary>
        private async void HandleStatement(Statement statement)
        {
            // Dates are compared by day, so a statement expiring today still shows, and one
            // published today shows at once. A null date means no limit on that side.
            if ((statement.Expiration == null || statement.Expiration >= DateTime.Now.Date)
                && (statement.PublishDate == null || statement.PublishDate < DateTime.Now.Date.AddDays(1)))
            {

                // Statements written by the signed-in user are never shown to that user.
                if(statement.AuthorId != userService.GetMyself().UserId)
                {                    
                    await notificationLimiter.WaitAsync();
                    try
                    {
                        var author = userService.GetUser(statement.AuthorId);
                        var confirmation = CreateConfirmation(statement, userService, author);
                        // The window is brought to the front before the dialog is raised, so the
                        // dialog is seen.
                        ActivateWindow();
                        StatementConfirmationRequest.Raise(confirmation, OnStatementConfirmed);
                    }
                    finally
                    {
                        notificationLimiter.Release();
                    }
                }
            }
        }

        public StatementConfirmation CreateConfirmation(Statement statement, UserService userService, Infrastructure.Model.Users.ExtendedUser author)
        {
            // A null Title falls back to the author's DisplayName; the dialog title is the
            // localized "AdministratorStatement" resource, a dash and that name.
            var name = statement.Title ?? author.DisplayName;
            var confirmation = new StatementConfirmation(statement, userService, author)
            {
                Title = (string)Application.Current.Resources["AdministratorStatement"] + " - " + name,
                Content = statement.Content
            };
            return confirmation;
        }

        private void OnStatementConfirmed(StatementConfirmation confirmation)
        {
            ThreadContext.RunOnUIThread(() =>
            {
                // An important statement closed without confirming is raised again as a fresh
                // confirmation, so the dialog keeps returning until it is confirmed; anything else
                // is marked read on the statement service.
                if (confirmation.statement.IsImportant && !confirmation.Confirmed)
                {
                    var newConfimration = CreateConfirmation(confirmation.statement, confirmation.userService, confirmation.author);
                    StatementConfirmationRequest.Raise(newConfimration, OnStatementConfirmed);
                }
                else
                {
                    statementService.MarkAsReaded(confirmation.statement.StatementId);
                }
            });
        }

        private void ActivateWindow()
        {
            (Application.Current.MainWindow as MainWindow)?.ActivateWindow();
        }

        public bool TrayVisible
        {
            get { return trayVisible; }
            set { SetProperty(ref trayVisible, value); }
        }
        /// <summary>
        /// Looks up the leader, shows a conference dialog in the "RootDialog" host and returns
        /// whatever value the dialog closes with.
        /// </summary>
        public async Task<object> ShowConferenceInvitationAsync(string leaderId)
        {
            var leader = userService.GetUser(leaderId);
            var content = new ConferenceDialog(new ConferenceDialogVM(UserFactory.Instance.Create(leader)));
            return await DialogHost.Show(content, "RootDialog");
        }
        /// <summary>
        /// Shows the reconnect view, then polls IsReconnecting every 100 ms and returns to
        /// "MainView" once it clears. Both navigations go through the dispatcher because region
        /// changes belong to the UI thread.
        /// </summary>
        private async void OnConnectionLost()
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Console.WriteLine("Reconnecting dialog");
                regionManager.Regions["MainRegion"].RequestNavigate("ReconnectDialog");
            });

            while (client.IsReconnecting)
            {
                await Task.Delay(100);
            }
            Console.WriteLine("Reconnecting dialog STOP");
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                regionManager.Regions["MainRegion"].RequestNavigate("MainView");
            });
        }

        /// <summary>
        /// Raised weakly by the signed-in UserVM; it re-evaluates ChangeStatusCommand on the
        /// dispatcher, since a changed Status can enable or disable status options.
        /// </summary>
        private void OnMyselfPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ChangeStatusCommand.RaiseCanExecuteChanged();
            }));
        }

        private bool CanChangeStatus(Status? arg)
        {
            // Returns false when no user is signed in or when the requested status equals the
            // current one, so the active status cannot be chosen again.
            return MySelf != null && MySelf.Status != arg;
        }

        private void RequestStatusChange(Status? status)
        {
            // A null parameter is ignored.
            if (status != null)
                account.SetMyStatus((Status)status);
        }

        private void OnUserLogout()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The old user is captured before MySelf is cleared, so the weak handler can be
                // removed from that same instance.
                var previousSelf = mySelf;
                MySelf = null;
                WindowsTitle = "Bravinex Communicator";
                ChangeStatusCommand.RaiseCanExecuteChanged();
                WeakEventManager<UserVM, PropertyChangedEventArgs>.RemoveHandler(previousSelf, nameof(mySelf.PropertyChanged), OnMyselfPropertyChanged);
            }));

            // The window close is not part of the queued work above; it is called directly.
            Application.Current.MainWindow.Close();
        }

        private void OnUserLogin()
        {
            // Invoke blocks the calling thread until the whole login setup has run on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(() => 
            {
                MySelf = userFactory.Create(userService.GetMyself());
                WindowsTitle = "Bravinex Communicator - " + MySelf.DisplayName;
                try
                {
                    _ = WindowsIdentity.GetCurrent()?.Name;
                    // The part before the backslash is the Windows domain; for one fixed domain
                    // the title also shows the version. Any failure while reading the identity is
                    // swallowed, and the plain title stays.
                    var userName = WindowsIdentity.GetCurrent()?.Name?.Split('\\')?.FirstOrDefault();                   
                    if (userName == "ADBRAVINEX")
                    {
                        WindowsTitle = "Bravinex Communicator (" + ProgramInfo.GetProgramVersionShort() + ") - " + MySelf.DisplayName;
                    }
                }
                catch
                {
                }
                ChangeStatusCommand.RaiseCanExecuteChanged();
                // The handler is weak, so the UserVM does not keep this view model alive;
                // OnUserLogout removes it again.
                WeakEventManager<UserVM, PropertyChangedEventArgs>.AddHandler(mySelf, nameof(mySelf.PropertyChanged), OnMyselfPropertyChanged);

                // The call returns the welcome message list directly, and the list is handed
                // straight on; pending statements are shown after those messages.
                var messagesTask = client.Call(c => c.GetWelcomeMessages(true));
                HandleWelcomeMessages(messagesTask);
                // ToList copies the pending statements, so the loop works on a snapshot.
                HandleStatements(statementService.NewStatements.ToList());
            });
        }


        private void HandleWelcomeMessages(List<WelcomeMessage> welcomeMessages)
        {
            if (welcomeMessages == null)
                return;
            foreach (var welcomeMessage in welcomeMessages)
            {
                var author = userService.GetUser(welcomeMessage.AuthorId);
                // When attachments are disabled in client settings, the message's images are
                // cleared before the dialog sees it.
                if (settings.Client.DisableAttachments)
                {
                    welcomeMessage.Images?.Clear();
                }
                var confirmation = new WelcomeMessageConfirmation(welcomeMessage, author, userService);
                // No callback is passed, so nothing follows when the user closes a welcome dialog.
                WelcomeMessageConfirmationRequest.Raise(confirmation);

            }
        }

        #region NavigationAware
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this instance on every navigation.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        #endregion
    }
}
