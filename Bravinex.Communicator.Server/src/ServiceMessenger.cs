/*
 * Implements the service contract that messenger clients call over WCF; a single shared instance
 * serves all callers concurrently. Most operations resolve the caller through currentUser and
 * forward to one of the injected managers, converting the entities they return into DTOs. Login
 * checks the client version and credentials, may end an earlier session for the same user, hooks
 * the channel's Closed and Faulted events, and then registers the client; Logout and lost
 * connections reverse this by leaving conversations, unregistering the client and marking the user
 * offline. Settings operations change the settings manager's in-memory Settings object and then
 * persist it with Save. Calendar operations open a repository or context per call, save, and then
 * push change notifications to the other participants' callbacks.
 */
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.ITManagerHelpdesk;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.DAL.Concrete;
using Bravinex.Communicator.Server.Extensions;
using Bravinex.Communicator.Server.Model;
using Bravinex.Communicator.Server.Model.Calendars;
using Bravinex.Communicator.Server.Model.Calendars.OccurenceGenerators;
using Bravinex.Communicator.Server.Model.Clients;
using Bravinex.Communicator.Server.Model.Connectivity;
using Bravinex.Communicator.Server.Model.Conversations;
using Bravinex.Communicator.Server.Model.Setting;
using Bravinex.Communicator.Server.Model.Statements;
using Bravinex.Communicator.Server.Model.Users;
using Bravinex.Communicator.Server.Model.WelcomeMessages;
using Bravinex.Communicator.Server.Service.ITManager;
using Remote.Linq;
using Remote.Linq.EntityFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using static Bravinex.Communicator.Server.Tools;

namespace Bravinex.Communicator.Server
{
	/// <summary>
	/// Concurrency mode set to multiple to allow multithreaded service execution. This requires service proxy to set
	/// ConcurrencyMode to	Multiple, too. Instance context mode set to single ensures that all clients will use
	/// same instance of this class. Address filter mode set to any allows the executable to run behind NAT.
	/// Global error behavior allows a central error handling utility
	/// </summary>

	[ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single, AddressFilterMode = AddressFilterMode.Any)]
    [GlobalErrorBehavior(typeof(GlobalErrorHandler))]
	public class ServiceMessenger : IServiceMessenger
	{
		/// <summary>
		/// Static, so shared by every instance of this type; the constructor reads and sets it so
		/// the callback-problem handler is attached to the client manager only when the first
		/// ServiceMessenger is constructed.
		/// </summary>
		private static bool alreadySubscribedToCallbackProblem = false;
		/// <summary>
		/// Created once when the type is initialized, so every successful Login in the same process
		/// returns the same value; a new value appears only when the type is loaded again.
		/// </summary>
		private static Guid ServerSessionId = Guid.NewGuid();
		private ClientManager clientManager;
		private ConversationManager conversationManager;
		private SettingsManager settingsManager;
		private StatementManager statementManager;
		private UserManager userManager;
		private FavoriteContactsManager favoriteContactsManager;
        /// <summary>
        /// Evaluated on every access rather than cached, so each use asks the user manager again;
        /// Login, Logout, SignStatement and SendDownloadTicket test it for null before using it.
        /// </summary>
        private EFUser currentUser => userManager.CurrentUser();
        private WelcomeMessageManager welcomeMessageManager;

		/// <summary>
		/// The managers are supplied from outside and only stored here; all later state lives in
		/// them, not in this class.
		/// </summary>
		public ServiceMessenger(SettingsManager settingsManager, ClientManager clientManager, UserManager userManager, FavoriteContactsManager favoriteContactsManager, ConversationManager conversationManager, StatementManager statementManager, WelcomeMessageManager welcomeMessageManager)
		{
			this.clientManager = clientManager;
			this.settingsManager = settingsManager;
			this.userManager = userManager;
			this.favoriteContactsManager = favoriteContactsManager;
			this.conversationManager = conversationManager;
			this.statementManager = statementManager;
			this.welcomeMessageManager = welcomeMessageManager;

			if (!alreadySubscribedToCallbackProblem)
			{
				alreadySubscribedToCallbackProblem = true;
				// When a callback to a client fails, the user id is resolved; for a known user the
				// failure is logged, the user leaves all conversations, and the callback channel
				// is aborted. For an unknown id the handler does nothing, and the channel is left
				// as it is.
				clientManager.CallbackProblemOccurred += (client, userId) =>
				{
					var user = userManager.GetUserById(userId);
					if (user != null)
					{
						Logger.LogMessage($"Callback problem, user disconnected: " + user.Name);
						conversationManager.LeaveAllConversationsGentlyOnDisconnected(user.UserId);
						// Abort drops the callback channel at once instead of closing it
						// gracefully, so pending calls on it are not waited for.
						client.Callback.Abort();
					}
				};
			}
		}

		public void AddGroup(EFUserGroup group) => userManager.AddGroup(group);

		public void AddOU(EFOrganizationalUnit ou) => userManager.AddOU(ou);

		public void AddUser(Common.DTO.LocalUser u) => userManager.AddUser(u);

		public void AssignGroup(List<string> userIds, Guid groupId) => userManager.AssignGroup(userIds, groupId);

		public void AssignOU(List<string> userIds, Guid ouId) => userManager.AssignOU(userIds, ouId);

		/// <summary>
		/// Both account changes act on the caller's own user id, taken from currentUser, never on
		/// an id sent by the client.
		/// </summary>
		public bool ChangeMyAccountImage(byte[] image) => userManager.ChangeAccountImage(currentUser.UserId, image);

		public bool ChangeMyPassword(ChangePassword changePassword) => userManager.ChangePassword(currentUser.UserId, changePassword);

		/// <summary>
		/// The caller is passed as the statement's author; the listed userIds and the optional
		/// dates go through unchanged.
		/// </summary>
		public void CreateStatement(string content, bool isImportant, List<string> userIds, string title, DateTime? expiration, DateTime? publishDate, List<DBImage> images) =>
			statementManager.CreateStatement(content, isImportant, userIds, currentUser, title, expiration, publishDate, images);

        /// <summary>
        /// The caller becomes the author of the welcome message.
        /// </summary>
        public void CreateWelcomeMessage(string title, string text, List<DBImage> images, bool isActive) =>
            welcomeMessageManager.Create(currentUser, title, text, images, isActive);

        public void DeleteGroup(string id) => userManager.DeleteGroup(id);

		public void DeleteUser(string userId) => userManager.DeleteUser(userId);

		public void RestoreUser(string userId) => userManager.RestoreUser(userId);

		/// <summary>
		/// Both migration calls delegate to a static helper and run synchronously inside the
		/// service call.
		/// </summary>
		public void MigrateDataFromSqlCeToPostgreSql() => SqlCeDataMigration.Migrate();

		public void MigrateDataFromSqlCeToPostgreSqlFix() => SqlCeDataMigration.FixSequences();

		/// <summary>
		/// Runs a query expression built by the client against a fresh Entity Framework context;
		/// the context is disposed when this method returns, so the returned sequence must not
		/// depend on it afterwards.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Aqua.Dynamic.DynamicObject> ExecuteQuery(Remote.Linq.Expressions.Expression queryExpression)
		{
			using (var db = MessengerContextFactory.Create())
				return queryExpression.ExecuteWithEntityFramework(db);
		}

		public List<UserGroup> GetActiveGroups() => userManager.GetActiveGroups();

		public List<OrganizationalUnit> GetActiveOUs() => userManager.GetActiveOUs();

		/// <summary>
		/// Only users that are active and not deleted are returned, each converted with its image
		/// included, since true is passed as the include-image flag that GetUser exposes as
		/// includeImage.
		/// </summary>
		public List<Common.DTO.User> GetActiveUsers() =>
			userManager.AllUsers.Values.Where(u => u.IsActive && !u.IsDeleted).ToList().ConvertAll(i => Common.DTO.User.Convert(i, true));

		/// <summary>
		/// Favorite contacts are stored per caller, so each client only sees and updates its own
		/// list.
		/// </summary>
		public List<Contact> GetFavoriteContacts() => favoriteContactsManager.GetFavoriteContacts(currentUser.UserId).ConvertAll(fc => new Contact(fc));

		public void UpdateFavoriteContacts(Dictionary<string,string> contactGroupPair)
		{
			favoriteContactsManager.UpdateFavoriteContacts(currentUser.UserId, contactGroupPair);
		}

		public Common.DTO.User GetMySelf() => Common.DTO.User.Convert(currentUser, true);

		public Common.DTO.Statement GetStatement(int id) => new Common.DTO.Statement(statementManager.GetStatement(id));

		/// <summary>
		/// GetStatements returns every statement for the caller, while GetLastStatements asks for
		/// the last month only; both wrap each entity in a DTO.
		/// </summary>
		public List<Common.DTO.Statement> GetStatements() => statementManager.GetStatementsForUser(currentUser).ConvertAll(s => new Common.DTO.Statement(s));

		public List<Common.DTO.Statement> GetLastStatements() => statementManager.GetLastMonthStatements(currentUser).ConvertAll(s => new Common.DTO.Statement(s));

		public List<Common.DTO.StatementSignature> GetStatementSignatures(int statementId) =>
			statementManager.GetStatementSignatures(statementId).ConvertAll(ss => new Common.DTO.StatementSignature(ss));

		/// <summary>
		/// Images are left out unless the caller asks for them, keeping single-user lookups small.
		/// </summary>
		public Common.DTO.User GetUser(string userId, bool includeImage = false) => Common.DTO.User.Convert(userManager.GetUserById(userId), includeImage);

		/// <summary>
		/// Returns every non-deleted user, active or not, with images; any exception is swallowed
		/// and the result is null, so callers must handle a null list instead of a fault.
		/// </summary>
		public List<Common.DTO.User> GetUsers()
		{
			try
			{
				return userManager.AllUsers.Values.Where(u => !u.IsDeleted).ToList().ConvertAll(i => Common.DTO.User.Convert(i, true));
			}
			catch
			{
			}

			return null;
		}

		public Dictionary<string, Status> GetUserStatuses() => userManager.GetUserStatuses();

        public WelcomeMessage GetWelcomeMessage(int messageId) => WelcomeMessage.Convert(welcomeMessageManager.GetWelcomeMessage(messageId));

        public List<WelcomeMessage> GetWelcomeMessages(bool onlyActive) => welcomeMessageManager.GetWelcomeMessages(onlyActive).ConvertAll(m => WelcomeMessage.Convert(m));

        /// <summary>
        /// True only while the client manager still holds a registered client for the caller.
        /// </summary>
        public bool IsAlive() => clientManager.GetClient(currentUser) != null;

        /// <summary>
        /// After log-in client data are stored in server for further usage (message sending and receiving, callback calling)
        /// </summary>
		public Guid Login(string version)
		{
			// Version is a class, so a failed parse leaves verResult null; for example "abc"
			// yields null and is rejected below together with versions that are too old.
			Version.TryParse(version, out Version verResult);
			var minVersion = CustomUserNamePasswordValidator.MinSupportedClientVersion;
			// The endpoint's local path tells which listener the call arrived on; it is checked
			// below to pick Windows-user validation.
			var endpoint = OperationContext.Current.EndpointDispatcher.EndpointAddress.Uri.LocalPath;

			// For example, with a minimum of 2.3, a client sending "2.1.0" is refused with the
			// AccountNotActive fault code before its credentials are looked at.
			if (verResult == null || verResult < minVersion)
			{
				throw new FaultException("Minimalna wspierana wersja klienta to " + minVersion + ", klient wymaga aktualizacji.", new FaultCode("AccountNotActive"));
			}

			if (currentUser == null)
			{
				throw new FaultException("Serwer odrzucił poświadczenia klienta.", new FaultCode("AccountNotActive"));
            }
            // Calls arriving on the endpoint whose path ends with CallbackServiceWin also pass the
            // caller's name to ValidateWindowsUser.
            if (endpoint.EndsWith("CallbackServiceWin"))
			{
				CustomUserNamePasswordValidator.ValidateWindowsUser(currentUser.Name);
            }
            // Without legacy login a user may hold one session: an existing client is told its
            // session ended and is logged out before the new one registers. Any failure in that
            // step becomes a fault, so the new login stops before registration.
            if (!settingsManager.Settings.ServerSettings.LegacyLogin)
			{				
				try
				{
					Client currentClient = clientManager.GetClient(currentUser);
					if (currentClient != null)
					{
						Logger.LogMessage($"Wylogowywanie poprzedniej instancji klienta {currentUser.Name}");
						// The old client is notified before Logout so its callback is still
						// registered and reachable when the message is sent.
						clientManager.NotifyClient(currentClient, c => c.OnSessionTerminated());
						clientManager.Logout(currentClient.SessionId);
					}
				}
				catch (Exception ex)
				{
					Logger.LogMessage(ex.ToString());
					throw new FaultException("Konto w użyciu. Nie udało się wylogować poprzedniego użytkownika", new FaultCode("Autoryzacja"));
				}
			}
			// Both events are hooked so that either a normal close or a faulted channel runs
			// ClientLostConnection and logs this session out.
			OperationContext.Current.Channel.Closed += ClientLostConnection;
			OperationContext.Current.Channel.Faulted += ClientLostConnection;			
			
			// Registration comes last, after all checks and event hooks, so a refused login never
			// leaves a registered client behind.
			clientManager.Login(currentUser.UserId, version);
			return ServerSessionId;
		}

		/// <summary>
		/// Does nothing for an unknown caller or one without a registered client; otherwise the
		/// caller leaves conversations first, while still registered, then is unregistered and
		/// marked offline.
		/// </summary>
		public void Logout()
		{
			if (currentUser == null || !clientManager.IsRegistred(currentUser.UserId))
				return;
			conversationManager.TryLeaveAllConversations(currentUser.UserId);
			clientManager.Logout(currentUser);
			userManager.SetOffline(currentUser.UserId);
		}

		public void RemoveOU(Guid id) => userManager.RemoveOU(id);

		public void RemoveStatement(int ids) => statementManager.RemoveStatement(ids);

        public void RemoveWelcomeMessage(int id) => welcomeMessageManager.Remove(id);

		public void ReportUserTyping(int conversationId) => conversationManager.ReportUserTyping(currentUser.UserId, conversationId);

		public void SetGroup(string ids, CommunicatorGroup group) => userManager.SetGroup(ids, group);

		public void SetGroupsEnabled(List<string> ids, bool enabled) => userManager.EnableGroups(ids, enabled);

		public void SetOUsEnabled(List<string> ids, bool enabled) => userManager.EnableOUs(ids, enabled);

		public void SetStatus(Status s) => userManager.SetStatus(s);

		public void SetStatusText(string text) => userManager.SetStatusText(text);

		public void SetUsersEnabled(List<string> ids, bool enabled) => userManager.EnableUsers(ids, enabled);

		public void SetUsersGroup(List<string> ids, CommunicatorGroup group) => userManager.SetUsersGroup(ids, group);

		public void SignStatement(int statementId)
		{
			if (currentUser != null)
				statementManager.SignStatement(currentUser, statementId);
		}

		public void SynchronizeUsers(string sourceName = null)
		{
			userManager.RefreshUsers();
		}

		/// <summary>
		/// A null group is ignored instead of being forwarded.
		/// </summary>
		public void UpdateGroup(EFUserGroup group)
		{
			if (group == null)
				return;

			userManager.UpdateGroup(group);
		}

		public void UpdateOU(EFOrganizationalUnit ou) => userManager.UpdateOU(ou);

		public void UpdateUser(Common.DTO.LocalUser u) => userManager.UpdateUser(u);

        public void UpdateWelcomeMessage(WelcomeMessage msg) => welcomeMessageManager.Update(msg);

		public Common.DTO.Conversation GetConversation(int id) => conversationManager.GetConversationById(id);

		public List<Common.DTO.Conversation> GetLastConversations() => conversationManager.GetLastConversationsByUserId(currentUser.UserId).ConvertAll(s=>new Common.DTO.Conversation(s));

		/// <summary>
		/// Users outside the Normal group may read any conversation; Normal users get messages only
		/// when the conversation exists and they take part in it. object.Equals(true, ...) treats a
		/// missing conversation (null) as false, and refused requests get null.
		/// </summary>
		public List<Common.DTO.Message> GetMessagesForConversation(int conversationId) => currentUser.Group != CommunicatorGroup.Normal || object.Equals(true, conversationManager.GetConversationById(conversationId)?.UserParticipates(currentUser.UserId))
			? conversationManager.GetMessagesForConversation(conversationId)?.ConvertAll(Common.DTO.Message.FromEntity)
			: null;

		public void JoinConversation(int conversationId) => conversationManager.JoinConversation(currentUser.UserId, conversationId);

		public void LeaveConversation(int conversationId) => conversationManager.LeaveConversation(currentUser.UserId, conversationId);

		public void Invite(int conversationId, List<string> userIds)
		{
			var conversation = conversationManager.GetConversationById(conversationId);

			// Only a current participant may invite others; otherwise, including when the
			// conversation does not exist, the call silently does nothing.
			if (object.Equals(true, conversation?.UserParticipates(currentUser.UserId)))
			{
				conversationManager.InviteUsers(currentUser.UserId, conversationId, userIds);
			}
		}

        public void ReadConversation(int conversationId) => conversationManager.ReadConversation(currentUser.UserId, conversationId);

		/// <summary>
		/// Always returns true; the ticket is sent only when a current user is resolved.
		/// </summary>
		public bool SendDownloadTicket(int conversationId, string fileName, Guid downloadTicketId)
		{
            if (currentUser != null)
			{
				conversationManager.SendDownloadTicket(currentUser, conversationId, fileName, downloadTicketId);
			}

			return true;
		}

		public SendMessageResult SendMessage(int conversationId, string text) => conversationManager.SendMessage(currentUser.UserId, conversationId, text);

		public Common.DTO.Conversation StartConversation(List<string> userIds) => new Common.DTO.Conversation(conversationManager.StartConversation(currentUser.UserId, userIds));

		/// <summary>
		/// Stores an uploaded client installer and, when its version can be read, records it as the
		/// current client version. A null name or null bytes make the call do nothing.
		/// </summary>
		public void UploadClientPackage(string packageName, byte[] bytes)
		{
			if (packageName != null && bytes != null)
			{
				var packagesDir = ServerData.GetClientPackagesDir();
				// An empty configured directory falls back to the process's working directory.
				var baseDir = string.IsNullOrEmpty(packagesDir) ? Directory.GetCurrentDirectory() : Path.GetFullPath(packagesDir);
				// The name is combined with the base directory and normalized, so segments such as
				// ".." are resolved before the check below.
				var savePath = Path.GetFullPath(Path.Combine(baseDir, packageName));
				// The trailing separator keeps a sibling directory from matching; with base
				// C:\pkgs the prefix is C:\pkgs\, so C:\pkgs2\a.msi and a name like ..\a.msi,
				// which normalizes to C:\a.msi, are both refused.
				var basePrefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

				if (!savePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
				{
					throw new FaultException("Nieprawidłowa nazwa paczki.");
				}
              
                File.WriteAllBytes(savePath, bytes);

                // The version is read from the package's ProductVersion property; when it parses,
                // settings are saved with it, otherwise only a log line is written and the file
                // stays on disk.
                if (Version.TryParse(MSIPropertyTable.Get(savePath,"ProductVersion"), out Version extractedVersion))
                {
                    settingsManager.Settings.ClientSettings.CurrentVersion = extractedVersion;
                    settingsManager.Save();
                }
                else 
               Logger.LogMessage($"Nie można odczytać wersji z paczki msi.");
            }
		}

		/// <summary>
		/// The sender is the channel whose Closed or Faulted event fired; its session id identifies
		/// which client to log out.
		/// </summary>
		private void ClientLostConnection(object sender, EventArgs e)
		{
			var sessionId = ((IContextChannel)sender).SessionId;

			LogoutBySession(sessionId);
		}

		/// <summary>
		/// Acts only when the session still maps to a user: unregisters the session, marks the user
		/// offline, then leaves conversations. Any exception is discarded, as this runs from
		/// channel events outside a service operation with no caller to receive a fault.
		/// </summary>
		private void LogoutBySession(string sessionId)
		{
			try
			{
				var userId = clientManager.GetUserIdForSessionId(sessionId);

				if (userId != null)
				{
					clientManager.Logout(sessionId);
					userManager.SetOffline(userId);
					var user = userManager.GetUserById(userId);
					if (user != null)
					{
                        conversationManager.TryLeaveAllConversations(user.UserId);
					}
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// Validation runs first in every case; a duplicate InstanceName then overrides the result
        /// to Failed with a uniqueness message. Only a Success result appends the parameters and
        /// saves settings.
        /// </summary>
        public AcquirerValidationResult AddAcquirerParameters(AcquirerParameters parameter)
        {
           AcquirerParameters existsProviderWithThisName = settingsManager.Settings.DataSourcesSettings.AcquirersParameters.FirstOrDefault(p => p.InstanceName == parameter.InstanceName);
           AcquirerValidationResult Result = userManager.ValidateUserAcquirer(parameter);
           if (existsProviderWithThisName != null)
            {
                Result.Result = ValidationResult.Failed;
                Result.ErrorMsg = "Nazwa musi być unikatowa.";
            }
            if (Result.Result == ValidationResult.Success)
            {
                settingsManager.Settings.DataSourcesSettings.AcquirersParameters.Add(parameter);
                settingsManager.Save();
            }


            return Result;
        }
        /// <summary>
        /// Returns null when no parameters have the given id.
        /// </summary>
        public AcquirerParameters GetAcquirerParameters(Guid id)
        {
            return settingsManager.Settings.DataSourcesSettings.AcquirersParameters.FirstOrDefault(p=>p.Id == id);
         }

        /// <summary>
        /// Removal is delegated to the settings object and the settings are saved right after.
        /// </summary>
        public void DeleteAcquirerParameters(Guid id)
         {

            settingsManager.Settings.DataSourcesSettings.RemoveAcquirerParameterById(id);
            settingsManager.Save();
        }


        /// <summary>
        /// A missing download address is reported as an empty string, never null.
        /// </summary>
        public string GetDownloadServerAddress()
        {
            if (settingsManager.Settings.ServerSettings.ServerDownloadAddress != null)
            {
                return settingsManager.Settings.ServerSettings.ServerDownloadAddress;
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// On successful validation the entry with the same Id is replaced in place, settings are
        /// saved and the user manager reloads its data acquirers. If no entry has that Id, the
        /// success result is returned with nothing saved.
        /// </summary>
        public AcquirerValidationResult EditAcquirerParameters(AcquirerParameters parameter)
        {
          AcquirerValidationResult Result = userManager.ValidateUserAcquirer(parameter);
            if (Result.Result==ValidationResult.Success)
            {
           int index = settingsManager.Settings.DataSourcesSettings.AcquirersParameters.FindIndex((p) => p.Id == parameter.Id);
                if (index == -1)
                {
                    return Result;
                }
                settingsManager.Settings.DataSourcesSettings.AcquirersParameters[index] = parameter;
                settingsManager.Save();
                userManager.UpdateDataAcquirers();

            }

            return Result;
        }

        /// <summary>
        /// Opens a helpdesk problem on behalf of the caller for another user. The connection string
        /// comes from the first helpdesk acquirer's parameters; the caller must be a helpdesk user
        /// with helpdesk rights and the other user must exist, otherwise a fault is thrown before
        /// any database is touched.
        /// </summary>
        public void CreateHelpdeskProblem(Guid engineerId, Guid problematicUserId, int categoryId, string topic, string entry)
        {
            string connectionStr = settingsManager.Settings.DataSourcesSettings.AcquirersParameters.OfType<ITMUserAcquirerParameters>()?.FirstOrDefault()?.ToConnectionString();
            EFUser engineer = userManager.GetUserById(currentUser.UserId);
            EFUser problematicUser = userManager.GetUserById(problematicUserId.ToString());
            if (!(engineer is EFITMUser))
            {
                throw new FaultException("Brak uprawnień.");
            }
            if (!(engineer as EFITMUser).HasHelpeskRights)
            {
                throw new FaultException("Brak uprawnień.");
            }
            if (problematicUser == null)
            {
                throw new FaultException("Użytkownik nie istnieje.");
            }

            // The rows name ITManager's resources, found by login as the messenger names its users.
            int engineerHelpdeskId;
            int problematicUserHelpdeskId;
            // The downloader is disposed before the repository is opened; only the two resolved
            // ids are carried over.
            using (var downloader = new ITMDataDownloader(connectionStr))
            {
                engineerHelpdeskId = downloader.GetUserByName(engineer.Name).Id;
                problematicUserHelpdeskId = downloader.GetUserByName(problematicUser.Name).Id;
            }

            using (var repository = new ITMHeldeskRepository(connectionStr))
            {
                // The problem is created before the history entries because both entries take
                // newProblem.Id; the topic entry, flagged true, is written before the body entry,
                // flagged false.
                ITMHelpdeskProblem newProblem = new ITMHelpdeskProblem(engineerHelpdeskId, problematicUserHelpdeskId, categoryId);
                repository.CreateProblem(newProblem);

                ITMHelpdeskProblemHistory topicEntry = new ITMHelpdeskProblemHistory(newProblem.Id, topic, engineerHelpdeskId, true);
                ITMHelpdeskProblemHistory newEntry = new ITMHelpdeskProblemHistory(newProblem.Id, entry, engineerHelpdeskId, false);

                repository.CreateHistoryEntry(topicEntry);
                repository.CreateHistoryEntry(newEntry);

            }
        }

        /// <summary>
        /// Returns null when no helpdesk acquirer is configured or when reading the categories
        /// throws.
        /// </summary>
        public List<Common.ITManagerHelpdesk.ITMHelpdeskCategory> GetHelpdeskCategories()
        {
            try
            {
                string connectionStr = settingsManager.Settings.DataSourcesSettings.AcquirersParameters.OfType<ITMUserAcquirerParameters>()?.FirstOrDefault()?.ToConnectionString();
                if(connectionStr == null)
                {
                    return null;
                }
                using (var repository = new ITMHeldeskRepository(connectionStr))
                {
                    return repository.GetCategories();

                }
            }
            catch { }
            return null;
        }

        #region Settings

        /// <summary>
        /// Returns the whole settings object, the same one GetSettings returns.
        /// </summary>
        public Settings GetLicenseInfo() => settingsManager.Settings;

        public ServerSettings GetServerSettings() => settingsManager.Settings.ServerSettings;

        public VideoSettings GetVideoSettings() => settingsManager.Settings.VideoSettings;

        /// <summary>
        /// Before returning, the calendar working hours are copied into the client settings so
        /// clients get them in one object.
        /// </summary>
        public ClientSettings GetClientSettings()
        {
            ClientSettings clientSettings = settingsManager.Settings.ClientSettings;
            clientSettings.CalendarWorkingHoursStart = settingsManager.Settings.CalendarSettings.WorkingHoursStart;
            clientSettings.CalendarWorkingHoursEnd = settingsManager.Settings.CalendarSettings.WorkingHoursEnd;
            clientSettings.CustomFileSavePath = settingsManager.Settings.ClientSettings.CustomFileSavePath;
            return clientSettings;
        }

        /// <summary>
        /// Bundles the three settings groups a client needs in one call.
        /// </summary>
        public AllClientSideSettings GetAllClientSettings()
        {
            return new AllClientSideSettings
            {
                ClientSettings = GetClientSettings(),
                ServerSettings = GetServerSettings(),
                VideoSettings = GetVideoSettings()
            };
        }

        public Settings GetSettings() => settingsManager.Settings;

        /// <summary>
        /// Picks the branch by the runtime type of the argument. Most branches copy selected fields
        /// into the existing object, while e-mail, video and data-source settings replace the
        /// stored object wholesale. A type matched by no branch changes nothing, but Save still
        /// runs.
        /// </summary>
        public void UpdateSettings(SettingBase settings)
        {
            Settings current = settingsManager.Settings;

            if (settings is GeneralSettings general)
            {
                current.GeneralSettings.MaxUploadSizeMegabytes = general.MaxUploadSizeMegabytes;
                current.GeneralSettings.InactivityTimeBeforeClosingConversation = general.InactivityTimeBeforeClosingConversation;
                current.GeneralSettings.NotifyUserChange = general.NotifyUserChange;
                current.GeneralSettings.NotifyUserCreate = general.NotifyUserCreate;
                current.GeneralSettings.MaxFileInactiveTimeBeforeDeleteMinutes = general.MaxFileInactiveTimeBeforeDeleteMinutes;
            }
            else if (settings is ArchivizationSettings archivization)
            {
                current.ArchivizationSettings.DatabaseArchivizationIntervalDays = archivization.DatabaseArchivizationIntervalDays;
                current.ArchivizationSettings.DatabaseArchivizationOlderThanDays = archivization.DatabaseArchivizationOlderThanDays;
                current.ArchivizationSettings.DoNotSave = archivization.DoNotSave;
            }
            else if (settings is ServerSettings server)
            {
                current.ServerSettings.ServerHost = server.ServerHost;
                current.ServerSettings.ServerDownloadAddress = server.ServerDownloadAddress;
                current.ServerSettings.MainPort = server.MainPort;
                current.ServerSettings.DownloadPort = server.DownloadPort;
                current.ServerSettings.UpdaterPort = server.UpdaterPort;
                current.ServerSettings.ConferencingPort = server.ConferencingPort;
                current.ServerSettings.AuthenticationServersAddresses = server.AuthenticationServersAddresses;
            }
            else if (settings is ClientSettings client)
            {
                current.ClientSettings.AllowClose = client.AllowClose;
                current.ClientSettings.AllowLogout = client.AllowLogout;
                current.ClientSettings.DisableAttachments = client.DisableAttachments;
                current.ClientSettings.DisableFileTransfer = client.DisableFileTransfer;
                current.ClientSettings.DisableCalendar = client.DisableCalendar;
                current.ClientSettings.DisableConversationHistory = client.DisableConversationHistory;
                current.ClientSettings.DisableSavingCredentials = client.DisableSavingCredentials;
                current.ClientSettings.DisableVideoConferences = client.DisableVideoConferences;
                current.ClientSettings.VideoQuality = client.VideoQuality;
                current.ClientSettings.AutoUpdate = client.AutoUpdate;
                current.ClientSettings.IconName = client.IconName;
                current.ClientSettings.DefaultUserListView = client.DefaultUserListView;
                current.ClientSettings.CustomFileSavePath = client.CustomFileSavePath;
                // A blank file name keeps the stored one, so clients that send no name do not
                // clear it.
                if (!string.IsNullOrWhiteSpace(client.AutoUpdateFileName))
                {
                    current.ClientSettings.AutoUpdateFileName = client.AutoUpdateFileName;
                }
            }
            else if (settings is EMailSettings email)
            {
                current.EMailSettings = email;
            }
            else if (settings is VideoSettings video)
            {
                current.VideoSettings = video;
            }
            else if (settings is SynchronizationSettings synchronization)
            {
                current.SynchronizationSettings.Enabled = synchronization.Enabled;
                current.SynchronizationSettings.SynchronizationIntervalDays = synchronization.SynchronizationIntervalDays;
                current.SynchronizationSettings.SynchronizationTime = synchronization.SynchronizationTime;
                current.SynchronizationSettings.AutoActivateNewUsers = synchronization.AutoActivateNewUsers;
                current.SynchronizationSettings.AutoDisableNotSynchronizedUsers = synchronization.AutoDisableNotSynchronizedUsers;
            }
            else if (settings is CalendarSettings calendar)
            {
                current.CalendarSettings.WorkingHoursStart = calendar.WorkingHoursStart;
                current.CalendarSettings.WorkingHoursEnd = calendar.WorkingHoursEnd;
            }
            else if (settings is DatabaseSettings database)
            {
                current.DatabaseSettings.DbProvider = database.DbProvider;
            }
            else if (settings is DataSourcesSettings sources)
            {
                // After the data sources are replaced, the user manager reloads its acquirers so
                // the new sources take effect.
                current.DataSourcesSettings = sources;
                userManager.UpdateDataAcquirers();
            }

            settingsManager.Save();
        }

        /// <summary>
        /// Uses the given settings, or the stored ones when null, and sends a test mail to the
        /// sender's own address. Any exception is rethrown as a fault with code "mailing", so a
        /// failure never comes back as false.
        /// </summary>
        public bool TestEmailSettings(EMailSettings settings)
        {
            try
            {
                EMailSettings emailSettings = settings ?? settingsManager.Settings.EMailSettings;
                new MailSender(emailSettings).SendMail(emailSettings.SenderAddress, MailingStrings.TestTitle, MailingStrings.TestContent);
                return true;
            }
            catch (Exception ex)
            {
                throw new FaultException(ex.Message, new FaultCode("mailing"));
            }
        }

        public void UpdateCDKey(string licenseKey)
        {
            settingsManager.UpdateLicense(licenseKey);
            settingsManager.Save();
        }

        /// <summary>
        /// The key is replaced when none is stored yet (null or whitespace) or when previous equals
        /// the stored key exactly, a case-sensitive comparison; any other value leaves the key
        /// unchanged and faults with code KeyMissmatch.
        /// </summary>
        public void UpdateGlobalKey(string previous, string current)
        {
            string secretKey = settingsManager.Settings.GlobalAdministration.SecretKey;
            if (string.IsNullOrWhiteSpace(secretKey) || secretKey == previous)
            {
                settingsManager.Settings.GlobalAdministration.SecretKey = current;
                settingsManager.Save();
                return;
            }

            throw new FaultException("Poprzedni klucz jest niepoprawny. Klucz nie został uaktualniony.", new FaultCode("KeyMissmatch"));
        }

        #endregion

        #region New Calendars

        /// <summary>
        /// The author joins as an accepted participant and everyone else as not yet answered.
        /// Without a cycle one appointment is stored; with a cycle the template is replaced by up
        /// to 100 generated occurrences.
        /// </summary>
        public List<AppointmentDTO> CreateAppointment(AppointmentDTO appointment, List<string> participantsIds)
        {
            using (var cycleRepository = new EFAppointmentCycleRepository())
            using (var appointmentRepository = new EFAppointmentRepository())
            {
                EFAppointmentParticipant authorParticipant = new EFAppointmentParticipant(this.currentUser.UserId, InvitationStatus.Accepted);
                var otherParticipants = participantsIds
                    .ConvertAll(id => new EFAppointmentParticipant(id, InvitationStatus.Default));

                List<EFAppointment> appointments = new List<EFAppointment>();
                EFAppointment appointmentTemplate = new EFAppointment();
                EFAppointmentCycle appointmentCycle = null;

                appointments.Add(appointmentTemplate);
                appointmentTemplate.AssignFromDTO(appointment);

                appointmentTemplate.AuthorId = this.currentUser.UserId;

                appointmentTemplate.Participants.Add(authorParticipant);
                otherParticipants.ForEach(appointmentTemplate.Participants.Add);

                if (appointment.Cycle != null)
                {
                    // The cycle's AuthorId is taken from the DTO, while the appointments get the
                    // caller's id.
                    appointmentCycle = new EFAppointmentCycle
                    {
                        CalendarId = appointmentTemplate.CalendarId,
                        Cycle = appointment.Cycle.Cycle,
                        InclusiveStart = appointment.Cycle.InclusiveStart,
                        ExclusiveEnd = appointment.Cycle.ExclusiveEnd,

                        EventStartDate = appointment.Cycle.EventStartDate,
                        EventEndDate = appointment.Cycle.EventEndDate,
                        AuthorId = appointment.AuthorId
                    };

                    // The generator is lazy, so ToList runs it here, before the list it reads from
                    // is cleared.
                    var generatedAppointments = GenerateAppointments(appointments[0], appointmentCycle, 100)
                        .ToList();
                    appointments
                        .Clear();
                    generatedAppointments
                        .ForEach(appointments.Add);
                }

                foreach (EFAppointment a in appointments)
                {
                    appointmentRepository.Add(a);
                }

                appointmentRepository.SaveChanges();

                // The cycle is saved after the appointments so that it has an Id; each appointment
                // then gets that CycleId and a second save stores the link.
                if (appointmentCycle != null)
                {
                    cycleRepository.Add(appointmentCycle);
                    cycleRepository.SaveChanges();

                    foreach (EFAppointment a in appointments)
                    {
                        a.CycleId = appointmentCycle.Id;
                    }

                    appointmentRepository.SaveChanges();
                }

                // Notifications go out only after everything is saved, once for each created
                // appointment.
                foreach (EFAppointment a in appointments)
                {
                    this.InformParticipantsAboutChange(a, CRUDChangeType.Create);
                }

                return appointments.ConvertAll(a => new AppointmentDTO(a));
            }
        }

        /// <summary>
        /// Applies the DTO to the stored appointment, syncs participants and clears answers when
        /// data that matters for participation has changed.
        /// </summary>
        public AppointmentDTO UpdateAppointment(AppointmentDTO appointment, List<string> participantsIds)
        {
            using (var appointmentRepository = new EFAppointmentRepository())
            {
                var model = appointmentRepository.GetById(appointment.Id);
                // Computed before AssignFromDTO because once the DTO is applied the model no
                // longer shows what changed.
                var crucialDataChanged = model.CurucialDataForParticipationChanged(appointment);

                model.AssignFromDTO(appointment);

                // A null list leaves participants untouched. The author and the caller are
                // excluded from the comparison, so neither is removed by an update.
                if (participantsIds != null)
                {
                    var participantsWithoutMe = model.Participants
                        .Where(p => p.InvitedUserId != model.AuthorId && p.InvitedUserId != this.currentUser.UserId);

                    // Both lists are built with ToList before the collection is changed, because
                    // participantsWithoutMe is a deferred query over model.Participants.
                    var participantsToRemove = participantsWithoutMe
                        .Where(p => !participantsIds.Any(id => id == p.InvitedUserId))
                        .ToList();

                    var participantsToAdd = participantsIds
                        .Where(id => !participantsWithoutMe.Any(p => p.InvitedUserId == id))
                        .ToList()
                        .ConvertAll(id => new EFAppointmentParticipant(id, InvitationStatus.Default));

                    participantsToRemove.ForEach(p => model.Participants.Remove(p));
                    // Removed participants are also handed to the repository so their rows are
                    // deleted, not only detached from the collection.
                    participantsToRemove.ForEach(appointmentRepository.RemoveParticipant);
                    participantsToAdd.ForEach(model.Participants.Add);
                }

                // Resets all Discards and all Invitations Confirmations (that is not from the user that updated appointment)
                // if crucial data is changed
                if (crucialDataChanged)
                {
                    model.ResetDiscards();
                    model.ResetInvitationConfirmationsWhere(p => p.InvitedUserId != this.currentUser.UserId);
                }

                appointmentRepository.SaveChanges();
                this.InformParticipantsAboutChange(model, CRUDChangeType.Update);

                return new AppointmentDTO(model);
            }
        }

        /// <summary>
        /// Participants are loaded with the appointments so the delete notifications can reach
        /// them. With removeWholeSeries every appointment sharing the CycleId is removed together
        /// with the cycle; .Value throws InvalidOperationException when the appointment has no
        /// cycle. Each notification goes out before its removal, and one SaveChanges at the end
        /// commits it all.
        /// </summary>
        public void RemoveAppointment(int id, bool removeWholeSeries)
        {
            using (var context = MessengerContextFactory.Create())
            {
                var appointment = context.Appointments.Include(nameof(EFAppointment.Participants)).FirstOrDefault(a => a.Id == id);

                if (removeWholeSeries)
                {
                    var appointments = context.Appointments.Include(nameof(EFAppointment.Participants))
                        .Where(a => a.CycleId == appointment.CycleId.Value)
                        .ToList();

                    var cycle = context.AppointmentCycles.Find(appointment.CycleId.Value);

                    foreach (EFAppointment a in appointments)
                    {
                        this.InformParticipantsAboutChange(a, CRUDChangeType.Delete);
                        context.Appointments.Remove(a);
                    }

                    context.AppointmentCycles.Remove(cycle);
                }
                else
                {
                    this.InformParticipantsAboutChange(appointment, CRUDChangeType.Delete);
                    context.Appointments.Remove(appointment);
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        /// If the caller owns none of the returned calendars, a calendar named after their display
        /// name is created, saved and added to the result, so every caller ends up with a calendar
        /// of their own.
        /// </summary>
        public List<CalendarDTO> GetMyCalendars()
        {
            using (var calendarRepository = new EFCalendarRepository())
            {
                var calendars = calendarRepository.GetAllByOwnerId(this.currentUser.UserId);

                if (calendars != null && !calendars.Any(c => c.OwnerId == this.currentUser.UserId))
                {
                    var c = new EFCalendar(this.currentUser.UserId, this.currentUser.DisplayName);
                    calendarRepository.Add(c);
                    calendarRepository.SaveChanges();

                    calendars.Add(c);
                }

                return calendars.ConvertAll(c => new CalendarDTO(c));
            }
        }

        /// <summary>
        /// Returns the appointments in which the caller is a participant and that match the filter.
        /// </summary>
        public List<AppointmentDTO> GetAppointments(CalendarFilterDTO filter)
        {
            using (EFAppointmentCycleRepository cycleRepository = new EFAppointmentCycleRepository())
            using (EFAppointmentRepository appointmentRepository = new EFAppointmentRepository())
            {
                return appointmentRepository.WhereParticipant(this.currentUser.UserId, filter)
                    .ToList()
                    .ConvertAll(a => new AppointmentDTO(a));
            }
        }

        public List<AppointmentDTO> GetAppointmentsFromCalendar(int calendarId, CalendarFilterDTO filter)
        {
            using (EFCalendarRepository calendarRepository = new EFCalendarRepository())
            using (EFAppointmentRepository appointmentRepository = new EFAppointmentRepository())
            {
                // The owner id is null when the calendar does not exist and is passed on as such.
                var calendarOwnerId = calendarRepository.GetById(calendarId)?.OwnerId;
                return appointmentRepository.FromCalendar(calendarId, calendarOwnerId, filter)
                    .ToList()
                    .ConvertAll(a => new AppointmentDTO(a));
            }
        }

        /// <summary>
        /// Makes the calendar's permissions match the given list: users not in the list lose
        /// theirs, new users are added, and every remaining entry takes its level from the list.
        /// For example, stored A:read and B:write with list A:write and C:read ends as A:write and
        /// C:read.
        /// </summary>
        public void UpdateCalendarPermissions(int calendarId, List<CalendarPermissionDTO> permissions)
        {
            using (var calendarRepository = new EFCalendarRepository())
            {
                var calendar = calendarRepository.GetById(calendarId);

                var permissionsToAdd = permissions
                    .Where(p => !calendar.Permissions.Any(cp => cp.UserId == p.UserId))
                    .Select(c => new EFCalendarPermission(c.UserId, c.Permission))
                    .ToList();

                var permissionsToRemove = calendar.Permissions
                  .Where(p => !permissions.Any(cp => cp.UserId == p.UserId))
                  .ToList();

                permissionsToRemove.ForEach(p => calendar.Permissions.Remove(p));
                permissionsToRemove.ForEach(calendarRepository.RemovePermission);

                permissionsToAdd.ForEach(calendar.Permissions.Add);

                foreach (var p in calendar.Permissions)
                {
                    var permission = permissions
                        .FirstOrDefault(pr => pr.UserId == p.UserId);

                    p.Permission = permission.Permission;
                }

                calendarRepository.SaveChanges();
            }
        }

        /// <summary>
        /// Only the caller's own participant entry changes; a missing appointment or a caller who
        /// is not invited makes the call a no-op. The change is saved before the others are
        /// notified.
        /// </summary>
        public void UpdateAppointmentInvitationStatus(int id, InvitationStatus status)
        {
            using (var repo = new EFAppointmentRepository())
            {
                var appointment = repo.GetById(id);

                var iParticipant = appointment?.Participants
                    .FirstOrDefault(p => p.InvitedUserId == this.currentUser.UserId);

                if (iParticipant == null)
                    return;

                iParticipant.InvitationStatus = status;

                repo.SaveChanges();

                this.InformParticipantsAboutChange(appointment, CRUDChangeType.Update);
            }
        }

        /// <summary>
        /// Same pattern as the invitation status, applied to the caller's discard status.
        /// </summary>
        public void UpdateAppointmentDiscardStatus(int id, DiscardStatus status)
        {
            using (var repo = new EFAppointmentRepository())
            {
                var appointment = repo.GetById(id);

                var iParticipant = appointment?.Participants
                    .FirstOrDefault(p => p.InvitedUserId == this.currentUser.UserId);

                if (iParticipant == null)
                    return;

                iParticipant.DiscardStatus = status;

                repo.SaveChanges();

                this.InformParticipantsAboutChange(appointment, CRUDChangeType.Update);
            }
        }

        public AppointmentCycleDTO GetAppointmentCycle(int id)
        {
            using (var repo = new EFAppointmentCycleRepository())
            {
                return new AppointmentCycleDTO(repo.GetById(id));
            }
        }
         
        /// <summary>
        /// One DTO is built and shared by all notifications. The caller is skipped, and
        /// participants with no registered client are skipped through the null-conditional call.
        /// </summary>
        private void InformParticipantsAboutChange(EFAppointment appointment, CRUDChangeType changeType)
        {
            var dto = new AppointmentDTO(appointment);
            var participations = appointment.Participants?.Select(p => p.InvitedUserId);

            foreach (var participantId in participations)
            {
                if (participantId == this.currentUser.UserId)
                    continue;

                this.clientManager.GetClient(participantId)?.Notify(c => c.OnAppointmentChanged(dto, changeType));
            }
        }

        /// <summary>
        /// A lazy iterator: one appointment is built per occurrence between InclusiveStart and
        /// ExclusiveEnd, using the occurrence's date plus the time of day of the cycle's event
        /// start and end; for example, a 09:30 EventStartDate puts each start at 09:30 on its day.
        /// </summary>
        private IEnumerable<EFAppointment> GenerateAppointments(EFAppointment template, EFAppointmentCycle cycle, int? maxOccurences)
        {
            var generator = new OccurenceGenerator(new TimePeriod(cycle.InclusiveStart, cycle.ExclusiveEnd),
                RecurenceOptions.FromString(cycle.Cycle));

            var occurences = generator.GetOccurences(new TimePeriod(cycle.InclusiveStart, cycle.ExclusiveEnd));

            foreach (Occurence o in occurences)
            {
                yield return new EFAppointment
                {
                    AuthorId = template.AuthorId,
                    CalendarId = template.CalendarId,
                    CreatedOnDate = template.CreatedOnDate,
                    CycleId = template.CycleId,
                    Description = template.Description,
                    StartDate = o.Date + cycle.EventStartDate.TimeOfDay,
                    EndDate = o.Date + cycle.EventEndDate.TimeOfDay,
                    Location = template.Location,
                    Participants = template.Participants.Select(p => new EFAppointmentParticipant(p.InvitedUserId, p.InvitationStatus)).ToList(),
                    Status = template.Status,
                    Subject = template.Subject,
                    IndexInCycle = o.Index
                };

                // After each yield the occurrence's Index is incremented and compared with the
                // cap; with a cap of 100, an occurrence at Index 99 becomes 100 and ends the loop.
                if (maxOccurences.HasValue)
                {
                    o.Index++;
                    if (o.Index >= maxOccurences)
                        break;
                }
            }
        }

        #endregion
    }
}
