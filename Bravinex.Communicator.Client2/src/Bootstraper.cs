/*
 * Configures the Prism/Unity bootstrapper that App.OnStartup runs. Run calls ConfigureContainer to
 * register services, view models and navigable views, then CreateShell and InitializeShell to
 * build and show MainWindow, then InitializeModules to place default views into named regions.
 * Most services are container singletons, and the instances resolved here are passed to the
 * ServiceClient, which is itself registered as an instance. The static Instance gives App access
 * to the container afterwards, and Logout ends the process after starting a new copy of the
 * program.
 */
using Bravinex.Communicator.Client2.Controller;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Calendars;
using Bravinex.Communicator.Client2.ViewModel.Controls;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Client2.Views;
using Bravinex.Communicator.Client2.Views.Calendars;
using Bravinex.Communicator.Client2.Views.Conference;
using Bravinex.Communicator.Client2.Views.Conversation;
using Bravinex.Communicator.Client2.Views.Controls;
using Bravinex.Communicator.Client2.Views.Notification;
using Bravinex.Communicator.Client2.Views.RecentContact;
using Bravinex.Communicator.Client2.Views.Settings;
using Bravinex.Communicator.Client2.Views.Statement;
using Bravinex.Communicator.Client2.Views.User;
using Bravinex.Communicator.Client2.Views.WelcomeMessage;
using Bravinex.Communicator.Infrastructure.Extensions;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.Service;
using Unity;
using Unity.Lifetime;
using Prism.Regions;
using Prism.Unity;
using System;
using System.Windows;
using static Bravinex.Communicator.Infrastructure.Service.ServiceClient;

namespace Bravinex.Communicator.Client2 {
	public class Bootstraper : UnityBootstrapper {
		/// <summary>
		/// Set in the constructor, so it refers to the most recently created bootstrapper; App
		/// resolves SettingsService through Instance.Container.
		/// </summary>
		public static Bootstraper Instance { get; private set; }
		Type preloadStuff = typeof(EmoticonRepository);
		/// <summary>
		/// These controllers and factories are resolved at the end of ConfigureContainer, so they
		/// exist before the shell is created and stay referenced by this object.
		/// </summary>
		MainRegionController mainRegionController;
		NotificationController notificationController;
		ParticipantFactory participantFactory;
		MessageFactory messageFacotory;
		RightRegionController rightRegionController;

		public Bootstraper() {
			Instance = this;
		}

		/// <summary>
		/// The relaunch argument is the numeric reason, plus " nologin" when noRelogin is true; a
		/// reason whose value is 2 gives "2 nologin" or "2". A failure to start the process is
		/// ignored, and the current app shuts down either way. Because the argument makes the
		/// command line longer than one element, the new process passes true to
		/// SingleInstance.Start.
		/// </summary>
		public void Logout(bool noRelogin = true, LogoutReason reason = LogoutReason.None) {
			try {
				var param = ((int)reason).ToString() + (noRelogin ? " nologin" : "");
				System.Diagnostics.Process.Start(Application.ResourceAssembly.Location, param);

			} catch { }
			Application.Current.Shutdown();
		}

		protected override void ConfigureContainer() {
			// Registered before base.ConfigureContainer because Prism adds its defaults only if
			// missing, so this wrapper, as a singleton, takes the place of the default navigation
			// journal.
			RegisterTypeIfMissing(typeof(Prism.Regions.IRegionNavigationJournal), typeof(Bravinex.Communicator.Infrastructure.Extensions.RegionNavigationJournalWrapper), true);
			base.ConfigureContainer();

			// Built directly instead of by the container so it can take the full program version
			// and later receive the service instances below.
			ServiceClient serviceClient = new ServiceClient(Tools.ProgramInfo.GetProgramVersionFull());

			// Registrations without a lifetime manager are transient, so each Resolve builds a new
			// instance. CalendarMenuItem is registered as a NavMenuItem under the name a, so it is
			// returned by that named resolve or among all NavMenuItem registrations.
			Container.RegisterType<IRemoteRepository, RemoteRepository>();
			Container.RegisterType<MainMenuVM>();
			Container.RegisterType<NavMenuItem, CalendarMenuItem>("a");
			Container.RegisterType<UserFilterVM>();

			Container.RegisterInstance<ServiceClient>(serviceClient);
			Container.RegisterInstance<MenuService>(new MenuService());
			
			// ContainerControlledLifetimeManager keeps one shared instance per type, so views,
			// view models and the ServiceClient all receive the same service objects.
			Container.RegisterType<SettingsService>(new ContainerControlledLifetimeManager());
			Container.RegisterType<FileTransferService>(new ContainerControlledLifetimeManager());
			Container.RegisterType<UserService>(new ContainerControlledLifetimeManager());
			Container.RegisterType<ConversationRepository>(new ContainerControlledLifetimeManager());
			Container.RegisterType<ConversationService>(new ContainerControlledLifetimeManager());
			Container.RegisterType<StatementService>(new ContainerControlledLifetimeManager());
			Container.RegisterType<AccountService>(new ContainerControlledLifetimeManager());
			Container.RegisterType<ConferenceService2>(new ContainerControlledLifetimeManager());
			Container.RegisterType<UserWatcherService>(new ContainerControlledLifetimeManager());
			Container.RegisterType<CalendarService>(new ContainerControlledLifetimeManager());
			Container.RegisterType < CalendarWatcher>(new ContainerControlledLifetimeManager());

			Container.RegisterType<MessageFactory>(new ContainerControlledLifetimeManager());
			Container.RegisterType<ParticipantFactory>(new ContainerControlledLifetimeManager());
			
			Container.RegisterType<StatementController>(new ContainerControlledLifetimeManager());
			Container.RegisterType<UserFactory>(new ContainerControlledLifetimeManager());

			RegisterViews();

			// The controllers have no lifetime registration here, so each Resolve creates one, and
			// these fields keep it. The two factories resolve to their singletons. This runs after
			// RegisterViews, so the named views are already registered when the controllers are
			// built.
			mainRegionController = Container.Resolve<MainRegionController>();
			rightRegionController = Container.Resolve<RightRegionController>();
			notificationController = Container.Resolve<NotificationController>();
			participantFactory = Container.Resolve<ParticipantFactory>();
			messageFacotory = Container.Resolve<MessageFactory>();

			// Each resolve returns the singleton registered above, so the ServiceClient is given
			// the same instances that the UI receives.
			serviceClient.AddManagableService(Container.Resolve<SettingsService>());
			serviceClient.AddManagableService(Container.Resolve<UserService>());
			serviceClient.AddManagableService(Container.Resolve<ConversationRepository>());
			serviceClient.AddManagableService(Container.Resolve<ConversationService>());
			serviceClient.AddManagableService(Container.Resolve<StatementService>());
			serviceClient.AddManagableService(Container.Resolve<AccountService>());
			serviceClient.AddManagableService(Container.Resolve<FileTransferService>());
			serviceClient.AddManagableService(Container.Resolve<ConferenceService2>());
			serviceClient.AddManagableService(Container.Resolve<CalendarService>());
			serviceClient.AddManagableService(Container.Resolve<CalendarWatcher>());
			serviceClient.AddManagableService(Container.Resolve<UserWatcherService>());
		}

		/// <summary>
		/// MainWindow is built by the container so its constructor dependencies are injected; Prism
		/// attaches the region manager to the returned object before InitializeShell runs.
		/// </summary>
		protected override DependencyObject CreateShell() {
			return Container.Resolve<MainWindow>();
		}

		/// <summary>
		/// Runs after the shell exists. Each call maps a region name to a view type that Prism
		/// creates when a region with that name appears, so the names must match the region names
		/// used on the shell and its views. RegisterViewWithRegion returns the manager, which
		/// allows the chain.
		/// </summary>
		protected override void InitializeModules() {
			base.InitializeModules();
			var m = Container.Resolve<RegionManager>();
			m.RegisterViewWithRegion("MainMenuRegion", typeof(MainMenuView))
			.RegisterViewWithRegion("MainRegion", typeof(ConnectionView))
			.RegisterViewWithRegion("SubRegion",typeof(UserListView))
			.RegisterViewWithRegion("BottomRegion", typeof(AccountControlView))
			.RegisterViewWithRegion("RightRegion", typeof(BackgroundView))
			
			.RegisterViewWithRegion("ModalWindowRegion", typeof(SettingsView))
			.RegisterViewWithRegion("ModalWindowTopRegion", typeof(SettingsActionView));
		}

		protected override void InitializeShell() {
			base.InitializeShell();
			// Shows the application's main window once base shell setup is done.
			Application.Current.MainWindow.Show();
		}

		/// <summary>
		/// Each view is registered as object under its class name, the key Unity uses when Prism
		/// navigation asks for a view by name; every request builds a new view. The key must equal
		/// the string used when navigating, so renaming a view class needs its key kept in step.
		/// </summary>
		private void RegisterViews() {
			Container.RegisterType<object, ConnectionView>("ConnectionView");
			Container.RegisterType<object, UserView>("UserView");
			Container.RegisterType<object, UserListView>("UserListView");			
			Container.RegisterType<object, MainMenuView>("MainMenuView");			
			Container.RegisterType<object, MainView>("MainView");
			Container.RegisterType<object, ConversationListView>("ConversationListView");			
			Container.RegisterType<object, ActiveConversationView>("ActiveConversationView");			
			Container.RegisterType<object, ArchivizedConversationView>("ArchivizedConversationView");			
			Container.RegisterType<object, UserFilterView>("UserFilterView");			
			Container.RegisterType<object, ConversationActionsView>("ConversationActionsView");			
			Container.RegisterType<object, UserActionsView>("UserActionsView");			
			Container.RegisterType<object, GroupActionsViews>("GroupActionsViews");			
			Container.RegisterType<object, ConversationFilterView>("ConversationFilterView");			
			Container.RegisterType<object, SettingsView>("SettingsView");			
			Container.RegisterType<object, OtherSettingsView>("OtherSettingsView");			
			Container.RegisterType<object, DeviceSettingsView>("DeviceSettingsView");			
			Container.RegisterType<object, VideoSettingsView>("VideoSettingsView");			
			Container.RegisterType<object, SettingsActionView>("SettingsActionView");			
			Container.RegisterType<object, SelectedUsersView>("SelectedUsersView");			
			Container.RegisterType<object, StatementListView>("StatementListView");			
			Container.RegisterType<object, ActiveStatementView>("ActiveStatementView");			
			Container.RegisterType<object, AccountControlView>("AccountControlView");			
			Container.RegisterType<object, ReconnectDialog>("ReconnectDialog");			
			Container.RegisterType<object, ConferenceDialog>("ConferenceDialog");			
			Container.RegisterType<object, AccountSettingsView>("AccountSettingsView");	
			Container.RegisterType<object, FullSettingsView>("FullSettingsView");
            Container.RegisterType<object, StatusNotificationView>("StatusNotificationView");
            Container.RegisterType<object, ConferenceView2>("ConferenceView2");			
			Container.RegisterType<object, WelcomeMessageConfirmationView>("WelcomeMessageConfirmationView");			
			Container.RegisterType<object, ConvUserListView>("ConvUserListView");

			Container.RegisterType<object, RecentsListView>("RecentsListView");			
			Container.RegisterType<object, StartConversationView>("StartConversationView");			

			Container.RegisterType<object, BackgroundView>("BackgroundView");

			Container.RegisterType<object, CalendarListPage>("CalendarListPage");			
			Container.RegisterType<object, CalendarPage>("CalendarPage");			
		}
	}
}
