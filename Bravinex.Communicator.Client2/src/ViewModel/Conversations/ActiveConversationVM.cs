/*
 * A view model for the conversation view that Prism keeps alive and reuses for every navigation.
 * OnNavigatedTo works out the conversation to show, loads and merges its message history, wraps it
 * in a ConversationVM and joins it on the service; OnNavigatedFrom saves the draft, leaves and
 * clears that state. Conversation, MessageList and participantsHolder are the shared state, and id
 * is derived from Conversation. A 2-second timer and the WindowVisibility setter join or leave as
 * the main window gains or loses focus. Sending, uploads and conferences call
 * StartConversationIfNeccesary first, so a conversation exists before anything is posted.
 */
namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using Client2.ViewModel.Messages;
    using Client2.ViewModel.Users;
    using Client2.Views.Conversation;
    using Bravinex.Communicator.Infrastructure.Commands;
    using Bravinex.Communicator.Infrastructure.Events;
    using Bravinex.Communicator.Infrastructure.Model.Conversations;
    using Bravinex.Communicator.Infrastructure.MVVM;
    using Bravinex.Communicator.Infrastructure.Service;
    using Bravinex.Communicator.Infrastructure.Service.Tools;
    using MaterialDesignThemes.Wpf;
    using Unity;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Mvvm;
    using Prism.Regions;

    public class ActiveConversationVM : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        /// <summary>
        /// Registered with the global composite command in the constructor. Its can-execute depends
        /// on IsReadOnly and DisableVideoConference, and it is only re-evaluated when OnNavigatedTo
        /// calls RaiseCanExecuteChanged at the end of loading.
        /// </summary>
        public DelegateCommand StartConferenceCommand;

        #region PrivateProperties

        private ConferenceService2 conferenceService;

        private IUnityContainer container;

        private ConversationVM conversation;

        private ConversationRepository convRepo;

        private IEventAggregator events;

        private Bravinex.Communicator.Infrastructure.Service.HelpdeskService helpdeskService;

        private bool isBusy;

        private bool isDragPreview;

        private bool isReadOnly;

        // user ids wich we want to have in conversation...
        private List<string> participantsHolder;

        private RegionManager regionManager;

        private ConversationService service;

        private SettingsService settingsService;

        private UserService userService;

        /// <summary>
        /// Backing field for WindowVisibility; writes that go through the property also join or
        /// leave the conversation on the service.
        /// </summary>
        private bool windowVisibility;

        #endregion PrivateProperties

        public ActiveConversationVM(
            RegionManager manager,
            IUnityContainer container,
            IEventAggregator events,
            ConversationService service,
            UserService userService,
            ConversationRepository convRepo,
            SettingsService settingsService,
            RecentManager recentManager,
            HelpdeskService helpdeskService,
            ConferenceService2 conferenceService)
        {
            this.service = service;
            this.container = container;
            this.userService = userService;
            this.regionManager = manager;
            this.events = events;
            this.convRepo = convRepo;
            this.settingsService = settingsService;
            this.conferenceService = conferenceService;
            this.helpdeskService = helpdeskService;

            // The three commands are created before they are registered with GlobalCommands
            // further down, because registration needs the instances.
            this.StartConferenceCommand = new DelegateCommand(this.StartConference, this.CanStartConference);
            this.AddParticipantCommand = new DelegateCommand(this.AddParticipant, this.CanAddParticipant);
            this.CreateHelpdeskProblemCommand = new DelegateCommand(this.CreateHelpdeskProblem, this.CanCreateHelpdeskProblem);

            // Incoming messages only hide the typing indicator when they belong to the
            // conversation shown here; see MsgRecieved.
            this.events.GetEvent<MsgRecievedEvent>().Subscribe(this.MsgRecieved);

            this.events.GetEvent<UserTypingEvent>().Subscribe(this.UserTypingRecieved);

            // sybscribe events of MessageBox
            this.events.GetEvent<Bravinex.Communicator.Infrastructure.Events.MsgInputEvents.EmoticonSelected>().Subscribe(this.OnEmoticonSelected);
            this.events.GetEvent<Bravinex.Communicator.Infrastructure.Events.MsgInputEvents.TextChanged>().Subscribe(this.OnUserTyping);
            this.events.GetEvent<Bravinex.Communicator.Infrastructure.Events.MsgInputEvents.FilesSelected>().Subscribe(this.OnFilesSelected);

            // Both flags are read once at construction, and the instance is kept alive, so later
            // settings changes are not reflected here.
            this.DisableFileTransfer = settingsService.Client.DisableFileTransfer;
            this.DisableVideoConference = settingsService.Client.DisableVideoConferences;

            // The callback reads this.id when it fires, so it reports typing for whatever
            // conversation is loaded at that moment, or -1 when none is. It skips the report when
            // the HideMyTyping setting is on.
            this.UserTyping = new UserTypingIndicator(
                () =>
                {
                    if (settingsService.Others.HideMyTyping == false)
                    {
                        service.ReportTyping(this.id);
                    }
                });

            this.MsgInput = new MsgInputBoxVM(events, this.DisableFileTransfer);
            // Send can only execute while the input box holds non-whitespace text.
            this.MsgInput.SendCommand = new RelayCommand<string>(this.Send, m => !this.MsgInput.IsNullOrWhiteSpace);
            this.MsgInput.UploadFileCommand = new DelegateCommand(this.UploadFile);

            // A repeating 2000 ms System.Timers timer fires on a thread-pool thread. That is why
            // JoinOrLeaveConversationIfVisible marshals to the UI thread before touching the
            // window. The timer is held only by this local variable.
            System.Timers.Timer typingChecker = new Timer(2000) { AutoReset = true };
            typingChecker.Elapsed += (a, b) =>
                {
                    this.JoinOrLeaveConversationIfVisible();
                };
            typingChecker.Start();
            // Registering with the global composite commands lets application-wide triggers invoke
            // this instance's commands and take their can-execute state into account.
            GlobalCommands.StartConferenceCommand.RegisterCommand(this.StartConferenceCommand);
            GlobalCommands.AddParticipantsCommand.RegisterCommand(this.AddParticipantCommand);
            GlobalCommands.CreateHelpdeskProblemEvent.RegisterCommand(this.CreateHelpdeskProblemCommand);

            // leave conversation [just our proccess] if this window will killed...
            this.NavigateToContactCommand = new DelegateCommand(this.NavigateToContact);
            // Application.Current.MainWindow is only accessible on the UI thread, so the Closing
            // subscription is posted there at background priority. On close the handler joins and
            // then leaves the current id. Any exception is swallowed so closing is never blocked.
            ThreadContext.RunOnUIThread(
                () =>
                    {
                        Application.Current.MainWindow.Closing += (a, b) =>
                             {
                                 try
                                 {
                                     service.JoinConversation(this.id);
                                     service.LeaveConversation(this.id);
                                 }
                                 catch
                                 {
                                 }
                             };
                    },
                System.Windows.Threading.DispatcherPriority.Background);
        }

        public DelegateCommand NavigateToContactCommand { get; private set; }

        public DelegateCommand AddParticipantCommand { get; private set; }

        public ConversationVM Conversation
        {
            get
            {
                return this.conversation;
            }

            set
            {
                this.SetProperty(ref this.conversation, value);
            }
        }

        public DelegateCommand CreateHelpdeskProblemCommand { get; private set; }

        public bool DisableFileTransfer { get; private set; }

        public bool DisableVideoConference { get; private set; }

        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                this.SetProperty(ref this.isBusy, value);
            }
        }

        public bool IsDragPreview
        {
            get
            {
                return this.isDragPreview;
            }

            set
            {
                this.SetProperty(ref this.isDragPreview, value);
            }
        }

        /// <summary>
        /// Has no backing field of its own, so the IsReadOnly setter raises its change
        /// notification.
        /// </summary>
        public bool IsNotReadOnly
        {
            get
            {
                return !this.IsReadOnly;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                // SetProperty returns true only when the value actually changed, so IsNotReadOnly
                // is notified only then.
                if (this.SetProperty(ref this.isReadOnly, value))
                {
                    this.RaisePropertyChanged("IsNotReadOnly");
                }
            }
        }

        /// <summary>
        /// False when no conversation is loaded. A false value makes StartConversationIfNeccesary
        /// create or fetch a conversation before sending.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                return this.Conversation?.IsActive ?? false;
            }
        }

        /// <summary>
        /// Returning true keeps this single instance in the region. Every navigation reuses it,
        /// which is why OnNavigatedFrom must clear state and OnNavigatedTo rebuilds it.
        /// </summary>
        public bool KeepAlive
        {
            get { return true; }
        }

        public MessageListVM MessageList { get; private set; }

        public MsgInputBoxVM MsgInput { get; }

        public UserTypingIndicator UserTyping { get; set; }

        /// <summary>
        /// Join or leave happens only on a transition. The timer assigns this every 2 seconds, and
        /// repeated identical values return false from SetProperty and do nothing.
        /// </summary>
        public bool WindowVisibility
        {
            get
            {
                return this.windowVisibility;
            }

            set
            {
                if (SetProperty(ref windowVisibility, value))
                {
                    if (value)
                    {
                        this.service.JoinConversation(this.id);
                    }
                    else
                    {
                        this.service.LeaveConversation(this.id);
                    }
                }
            }
        }

        /// <summary>
        /// Yields -1 when no conversation is loaded, and that value is what the service and
        /// repository calls receive in that case.
        /// </summary>
        private int id
        {
            get { return this.Conversation?.Id ?? -1; }
        }

        /// <summary>
        /// Always true, so the region reuses this instance rather than creating a new one per
        /// navigation.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Order matters here. The visibility notification and LeaveConversation use id while
        /// Conversation is still set; after Conversation is nulled, id becomes -1. The draft is
        /// copied into the conversation before it is disposed and dropped.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            this.convRepo.OnConversationVisibilityChanged(this.id, false);
            this.service.LeaveConversation(this.id);

            // storing unsended message to conversation to bring back
            if (this.Conversation != null)
            {
                this.Conversation.CurrentMessage = this.MsgInput.Text;
            }

            // cleanup everything else [unsubscriming...]
            this.Conversation?.Dispose();

            this.Conversation = null;
            this.MessageList = null;

            // end [cleanup]
            PrismHelper.ClearIfOutOfContext(this.regionManager.Regions["RightMenuRegion"], "ActiveConversationView", navigationContext);
        }

        /// <summary>
        /// Runs as async void. IsBusy stays true until loading finishes, and exceptions from the
        /// awaited repository calls are not caught here.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navContext)
        {
            this.IsBusy = true;
            this.MsgInput.IsSending = false;

            // A fresh MessageListVM for each navigation is handed to the new ConversationVM in
            // PopulateAndJoin.
            this.MessageList = new MessageListVM();

            Bravinex.Communicator.Infrastructure.Model.Users.RecentContact recent = null;
            List<Bravinex.Communicator.Common.DTO.Message> messages = new List<Common.DTO.Message>();
            // The conversation source is resolved in precedence order, and later sources override
            // earlier ones. The Conversation passed in is replaced by a ConversationId lookup, and
            // both are replaced when UsersIds is present.
            ActiveConversationParameters navigation = ActiveConversationParameters.FromNavigation(navContext);

            ExtendedConversation conv = navigation.Conversation;

            // iniicates if converstaion needed open-only, it is not active
            this.IsReadOnly = navigation.IsReadOnly;

            if (navigation.ConversationId != null)
            {
                conv = this.convRepo.GetConversation(navigation.ConversationId.Value);
            }

            if (navigation.UsersIds != null)
            {
                this.participantsHolder = navigation.UsersIds;
                // conv becomes the last conversation in the recent contact's list, or null when
                // that list is empty. A null conv falls through to ResetViews.
                recent = this.convRepo.GetRecentContactByParticipants(participantsHolder);

                // find the actual conversation related to recent...
                conv = recent.Conversations.LastOrDefault();
            }


            if (conv != null)
            {
                // if related to recent, that means an active conversation wich i just started... [should join msg history, it has some message already posted to server]
                if (recent != null)
                {
                    // The recent's conversations are walked newest first. Inactive ones with
                    // unread messages are marked read on every pass, even after enough history has
                    // been gathered.
                    var enough = false;
                    var msgsToJoin = new List<Communicator.Common.DTO.Message>();

                    // order by time until desired message count...
                    foreach (var c in recent.Conversations.OrderByDescending(c => c.TimeStarted))
                    {
                        // join conversation [mark all msgs as readed..]
                        if (!c.IsActive)
                        {
                            // just if have unreaded messages...
                            if (c.GetUnreadedMessageCount(this.userService.MyId) > 0)
                            {
                                this.service.MarkAsReaded(c.ConversationId);
                            }
                        }

                        // join all msg until enough count...
                        if (!enough)
                        {
                            // add to temp list...
                            var temp = c.Messages?.ToList();

                            // pick up all messages from server
                            var temp2 = await this.convRepo.GetMessages(c.ConversationId, c.JustStaredByMe);
                            // Server messages are merged into the local ones by MessageId, so a
                            // message present in both lists appears once. When there is no local
                            // list, the server list is used as is.
                            if (temp2?.Any() == true)
                            {
                                if (temp == null)
                                {
                                    temp = temp2.ToList();
                                }
                                else
                                {
                                    temp.AddRange(temp2.Where(m => !temp.Any(t => t.MessageId == m.MessageId)));
                                }
                            }

                            // add related messages to main history list
                            if (temp != null)
                            {
                                // Each batch is inserted at the front because the walk goes newest
                                // to oldest, so older conversations end up before newer ones. For
                                // example, a newest batch of 30 followed by an older batch of 40
                                // yields the 40 older messages first, then the 30.
                                msgsToJoin.InsertRange(0, temp);

                                // check if enough count, then no need to pick up more...
                                if (msgsToJoin.Count > this.settingsService.Others.JoinedMessages)
                                {
                                    enough = true;
                                }

                                // check if joining activated...
                                if (this.settingsService.Others.JoinLastConversationsToContact == false)
                                {
                                    // With joining disabled, the walk stops after the first
                                    // conversation that yields any messages. A conversation with
                                    // no messages does not stop it.
                                    enough = true;
                                }
                            }
                        }
                    }

                    // add the final result...
                    if (msgsToJoin.Any())
                    {
                        messages.AddRange(msgsToJoin);
                    }
                }
                else
                {
                    // Stored messages are used when present; the server is queried only when the
                    // list is null or empty.
                    var convMessages = conv.Messages;
                    if (convMessages?.Any() != true)
                    {
                        convMessages = await this.convRepo.GetMessages(conv.ConversationId);
                    }

                    messages.AddRange(convMessages);
                }

                // populate msgs and join conversation...
                this.Conversation = this.PopulateAndJoin(conv, messages);

                // if unreaded... prepair ...
                if (!this.Conversation.IsActive && this.Conversation.HasUnreadedMessages)
                {
                    this.service.MarkAsReaded(this.Conversation.Id);
                }

                // The right menu is sent to the actions view, and the selection is published with
                // the ExtendedConversation itself rather than the view model.
                this.regionManager.Regions["RightMenuRegion"].RequestNavigate("ConversationActionsView");
                this.events.GetEvent<Bravinex.Communicator.Infrastructure.Events.ConversationEvents.SelectedEvent>().Publish(conv);

                // while assigning conv, if coming back to main app, join again...
                var maximized = ThreadContext.RunOnUIThread(() => Application.Current.MainWindow.IsActive, System.Windows.Threading.DispatcherPriority.Background);
                // Joins in two cases: for a normal navigation, and for a refresh-only navigation
                // while the main window is active. A refresh while the window is inactive does not
                // join. The single & on two bools gives the same result as &&.
                if (!navigation.RefreshOnly || (navigation.RefreshOnly & maximized))
                {
                    service.JoinConversation(this.id);
                }
            }
            else
            {
                // With no conversation found, the panels are reset, and the recent contact, if
                // any, supplies participants to the actions view.
                this.ResetViews(recent);
            }

            this.IsBusy = false;
            // The can-execute checks depend on IsReadOnly and Conversation, which have just
            // changed, so they are re-evaluated here.
            this.StartConferenceCommand.RaiseCanExecuteChanged();
            this.AddParticipantCommand.RaiseCanExecuteChanged();
            this.CreateHelpdeskProblemCommand.RaiseCanExecuteChanged();

            // Restores the draft stored on the conversation, or clears the box when there is none.
            this.MsgInput.Text = this.Conversation?.CurrentMessage ?? String.Empty;
            this.MsgInput.Focus();

            // Runs after the conversation is loaded so that IsStarted reflects it when
            // StartConference decides whether to create one.
            if (navigation.StartConference)
            {
                this.StartConference();
            }

            convRepo.OnConversationVisibilityChanged(this.id, true);
        }

        private async void AddParticipant()
        {
            // Captured before the dialogs open, so the question asked later matches the state at
            // the moment of the click.
            var wasActive = this.Conversation?.IsActive ?? false;

            // make order to confirm of adding nw participants...
            var m = new SelectUsersConfirmationVM(
                this.userService.GetUsersByIds(
                    this.userService.GetUsersIds().Except(
                        this.Conversation?.GetModel().Participants.Select(p => p.UserId) ?? this.participantsHolder)).ToList(),
                this.userService);
            var select = new Views.User.SelectUsersDialog(m);
            if ((bool)await DialogHost.Show(select, "RootDialog"))
            {
                var yn = new Views.Controls.YesNoDialog(
                        new Client2.ViewModel.Controls.DialogVM(
                            (string)Application.Current.Resources["DoYouWantCreateNewConversation"],
                                (string)Application.Current.Resources["DoYouWantCreateNewConversationDesc"]));

                // if this conversation is active, ask whether a new conversation should be created
                var result = !wasActive || (bool)await DialogHost.Show(yn, "RootDialog");
                var recipients = m.SelectedUsers.Select(u => u.Id).ToList();
                if (result)
                {
                    this.OpenConversationWithAdditionalParticipants(recipients);
                }
                else
                {
                    // try [bad connection or connection cancelled...]
                    try
                    {
                        await this.service.InviteUsers(this.id, recipients);
                    }
                    // catch : duplicate participant
                    catch
                    {
                        // Any exception from the invite, whatever its cause, ends in this same
                        // warning dialog.
                        await DialogHost.Show(
                            new Views.Controls.OkDialog(
                                new Client2.ViewModel.Controls.DialogVM(
                                    (string)Application.Current.Resources["Warning"],
                                            (string)Application.Current.Resources["CannotDuplicateParticipants"])), "RootDialog");
                    }
                }
            }

            this.MsgInput.Focus();
        }

        private bool CanAddParticipant()
        {
            return !this.IsReadOnly;
        }

        private bool CanCreateHelpdeskProblem()
        {
            // A helpdesk entry needs a loaded conversation, because CreateHelpdeskProblem reads
            // its messages and recipients.
            return this.Conversation != null;
        }

        /// <summary>
        /// Asks for the ticket's category, user and topic, then records it in the helpdesk with the
        /// conversation's messages, written as the clipboard copy writes them, as its entry.
        /// </summary>
        private async void CreateHelpdeskProblem()
        {
            // Copied to a local so that the awaits below keep working on the same conversation
            // even if navigation replaces this.Conversation meanwhile.
            var conversation = this.Conversation;
            var form = new Client2.ViewModel.Controls.CreateHelpdeskProblemVM(
                await this.helpdeskService.GetCategoriesAsync(),
                conversation.GetModel().Messages,
                this.userService.GetUsersByIds(conversation.RecipientsWithoutMe.Select(r => r.Id)),
                conversation.FirstRecipientWuthoutMe?.Id);
            if ((bool)await DialogHost.Show(new Views.Controls.CreateHelpdeskProblemDialog(form), "RootDialog"))
            {
                // Each selected message becomes one line of the form "[TimeShort DisplayName]:
                // Text", and lines are joined with Environment.NewLine. An unknown author leaves
                // the name empty.
                var entry = string.Join(Environment.NewLine, form.Msgs.Select(m =>
                    "[" + m.TimeShort + " " + this.userService.GetUser(m.AuthorId)?.DisplayName + "]: " + m.Text));
                try
                {
                    await this.helpdeskService.CreateProblemAsync(this.userService.MyId, form.SelectedUser.UserId, form.SelectedCategory.Id, form.Topic, entry);
                }
                catch (System.ServiceModel.FaultException e)
                {
                    await DialogHost.Show(
                        new Views.Controls.OkDialog(
                            new Client2.ViewModel.Controls.DialogVM((string)Application.Current.Resources["Warning"], e.Message)), "RootDialog");
                }
            }
        }

        private bool CanStartConference()
        {
            return !this.IsReadOnly && !this.DisableVideoConference;
        }

        /// <summary>
        /// Does nothing while no conversation is loaded. Otherwise the window counts as visible
        /// when it is active and not minimized, and the WindowVisibility setter does the joining or
        /// leaving.
        /// </summary>
        private void JoinOrLeaveConversationIfVisible()
        {
            ThreadContext.RunOnUIThreadAsync(
                () =>
                {
                    var window = Application.Current.MainWindow;

                    if (this.conversation == null)
                    {
                        return;
                    }

                    var state = window.IsActive && window.WindowState != WindowState.Minimized;

                    // just triggers set property... it control other operations..
                    this.WindowVisibility = state;
                },
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Events may arrive off the UI thread, so the indicator update is dispatched. Messages for
        /// other conversations are ignored.
        /// </summary>
        private void MsgRecieved(ConversationMessage convMessage)
        {
            if (this.id == convMessage.ConversationId)
            {
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        this.UserTyping.IsVisible = false;
                    }));
            }
        }

        /// <summary>
        /// A null emoticon adds no text, but focus still returns to the input. Otherwise a
        /// separating space is added when text already exists, then the emoticon text and a
        /// trailing space. For example, "hi" becomes "hi " + text + " ".
        /// </summary>
        private void OnEmoticonSelected(Emoticon value)
        {
            // null for clearing only blocking text... input...
            if (value != null)
            {
                if (!this.MsgInput.IsNullOrWhiteSpace)
                {
                    this.MsgInput.Text += " ";
                }

                this.MsgInput.Text += EmoticonManager.GetText(value) + " ";
            }

            this.MsgInput.Focus();
        }

        /// <summary>
        /// ToList forces every UploadFile call right away, one per file, before the confirmation
        /// window is shown.
        /// </summary>
        private void OnFilesSelected(List<string> fileNames)
        {
            // prepair new conversation for sending file, if neccesaary [and being there's no await... should run on ui]
            var conv = this.StartConversationIfNeccesary();

            // preferd calculated conversation-id if available
            var conversationId = conv?.ConversationId ?? this.id;

            // upload files to server...
            var uploadMsgs = fileNames.Select(filename => this.service.UploadFile(conversationId, filename)).ToList();

            // show confirmation, it has to issue to be sent out...
            ThreadContext.RunOnUIThread(
                () =>
                {
                    // ShowActivated = false keeps focus in the main window, so the visibility
                    // timer does not see it as deactivated.
                    var view = new SendFileWindow(new SendFileDialogVM(uploadMsgs)) { ShowActivated = false };
                    view.Show();
                },
                System.Windows.Threading.DispatcherPriority.Background);

            this.MsgInput.Focus();
        }

        /// <summary>
        /// Empty text, as after sending, is not reported as typing.
        /// </summary>
        private void OnUserTyping(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                this.UserTyping?.ReportMeTyping();
            }
        }

        /// <summary>
        /// Despite its name, this only builds and fills the view model; joining on the service
        /// happens in OnNavigatedTo. A null list skips Populate.
        /// </summary>
        private ConversationVM PopulateAndJoin(ExtendedConversation conv, List<Communicator.Common.DTO.Message> msg)
        {
            var viewModel = new ConversationVM(conv, this.userService, true, this.MessageList);

            if (msg != null)
            {
                viewModel.Populate(msg);
            }

            return viewModel;
        }

        /// <summary>
        /// When a recent contact is given, the right menu is navigated a second time, passing its
        /// participant ids without my own.
        /// </summary>
        private void ResetViews(Bravinex.Communicator.Infrastructure.Model.Users.RecentContact recent = null)
        {
            // reset panels...
            this.Conversation = null;
            this.regionManager.Regions["RightMenuRegion"].RequestNavigate("ConversationActionsView");

            // publish un-selection
            this.events.GetEvent<Bravinex.Communicator.Infrastructure.Events.ConversationEvents.SelectedEvent>().Publish(null);

            // assigning additional recipients to subrequested panels...
            if (recent != null)
            {
                var par = new NavigationParameters { { "participants", recent.Contacts.Select(u => u.UserId).Where(u => u != this.userService.MyId).ToList() } };
                this.regionManager.Regions["RightMenuRegion"].RequestNavigate("ConversationActionsView", par);
            }
        }

        /// <summary>
        /// The IsSending guard drops repeat sends while one is awaiting. The text is cleared up
        /// front and put back only when the service reports failure.
        /// </summary>
        private async void Send(string message)
        {
            if (MsgInput.IsSending)
            {
                return;
            }

            this.MsgInput.IsSending = true;
            this.MsgInput.Text = string.Empty;

            // pick conversation id if available or prepair conversation to be sended...
            var conversationId = this.StartConversationIfNeccesary()?.ConversationId ?? this.id;

            if (!await this.service.Send(conversationId, message))
            {
                // restore the texteliminated from sending
                this.MsgInput.Text = message;
            }

            this.MsgInput.IsSending = false;
        }

        private void UploadFile()
        {
            // With DereferenceLinks false, choosing a shortcut returns the shortcut file's own
            // path rather than its target.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog()
            {
                DereferenceLinks = false,
                AutoUpgradeEnabled = true,
                ShowHelp = false
            };

            // Same flow as OnFilesSelected, but for one file chosen in the dialog.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // prepair new conversation for sending file, if neccesaary [and being there's no await... should run on ui]
                var conversationId = this.StartConversationIfNeccesary()?.ConversationId ?? this.id;

                // upload files to server...
                var uploadMsg = this.service.UploadFile(conversationId, dlg.FileName);

                // show confirmation, it has to issue to be sent out...
                ThreadContext.RunOnUIThread(
                    () =>
                        {
                            var view = new SendFileWindow(new SendFileDialogVM(new[] { uploadMsg })) { ShowActivated = false };
                            view.Show();
                        },
                    System.Windows.Threading.DispatcherPriority.Background);
            }

            this.MsgInput.Focus();
        }

        private void StartConference()
        {
            var id = this.StartConversationIfNeccesary()?.ConversationId ?? this.id;
            // The conference service receives the conversation id as a string, for example "42".
            this.conferenceService.Start(id.ToString());
        }

        /// <summary>
        /// When no active conversation is loaded, this creates or fetches one for
        /// participantsHolder without my own id and returns it. It returns null when one is already
        /// started, so every caller falls back to id.
        /// </summary>
        private ExtendedConversation StartConversationIfNeccesary()
        {
            if (!this.IsStarted)
            {
                var conv =
                    this.service.AddOrGetConversation(participantsHolder.Where(p => p != this.userService.MyId).ToList(), true);
                return conv;
            }

            return null;
        }

        private void UserTypingRecieved(Bravinex.Communicator.Infrastructure.Events.UserTyping userTyping)
        {
            // Ignored when nothing is loaded or the event is for another conversation.
            if (this.Conversation == null || userTyping.ConversationId != this.id)
            {
                return;
            }

            // Only other participants are matched, so my own typing events never show the
            // indicator.
            var user = this.Conversation.RecipientsWithoutMe.FirstOrDefault(r => r.Id == userTyping.UserId);
            if (user != null)
            {
                this.UserTyping.ReportUserTypingRecieved(user);
            }
        }

        private void NavigateToContact()
        {
            // navigate on right panel contacts to ative conversation ...
            // create or get recent associated to this conversation...
            var participants = conversation.RecipientsWithoutMe.Select(p => p.Id).ToList();
            var recent = this.convRepo.AddRecentIfNotExists(participants);

            // pass it to navigation
            var par = new NavigationParameters { { "recentId", recent.Id } };
            this.regionManager.Regions["SubRegion"].RequestNavigate("RecentsListView", par);
        }

        // it just create a recent conversation and pass it to right-panel for further proccess...
        // [which is called for real proccess. it will pass to active-conversation-view]
        private void OpenConversationWithAdditionalParticipants(IEnumerable<string> additionalParticipants)
        {
            // Concat does not remove duplicates, so an id already present is passed twice. The
            // participantsHolder fallback may also still contain my own id, whereas
            // RecipientsWithoutMe excludes it.
            IEnumerable<string> p = this.Conversation?.RecipientsWithoutMe.Select(u => u.Id).Concat(additionalParticipants) ?? this.participantsHolder.Concat(additionalParticipants);

            // create recent and navigate to it...
            var recent = this.convRepo.AddRecentIfNotExists(p.ToList());
            var par = new NavigationParameters { { "recentId", recent.Id } };
            this.regionManager.Regions["SubRegion"].RequestNavigate("RecentsListView", par);
        }
    }
}
