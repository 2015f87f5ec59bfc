/*
 * Declares the sessionful WCF messenger contract that clients call for users, conversations,
 * messages, statuses, contacts, statements, welcome messages, settings, licensing, groups,
 * organizational units, helpdesk, calendars and data migration. SessionMode.Required binds each
 * client proxy to one session, and the server pushes events back through the IUserCallback channel
 * of that session. Login, like every operation left at its defaults, can open the session. Logout
 * cannot open one and ends it, so it must come last and the proxy cannot be reused after it. The
 * known types let arrays of users, messages and conversations be serialized where the declared
 * type does not name them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.ITManagerHelpdesk;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Common.Abstract
{
    [ServiceContract(CallbackContract = typeof(IUserCallback), SessionMode = SessionMode.Required)]
    [ServiceKnownType(typeof(User[]))]
    [ServiceKnownType(typeof(EFUser[]))]
    [ServiceKnownType(typeof(Message[]))]
    [ServiceKnownType(typeof(Conversation[]))]
    public interface IServiceMessenger
    {
        #region Members
        [OperationContract]
        Guid Login(string version);
        [OperationContract(IsInitiating = false, IsTerminating = true)]
        void Logout();

        #region Users

        [OperationContract]
        List<User> GetUsers();
        [OperationContract]
        List<User> GetActiveUsers();
        [OperationContract]
        User GetMySelf();
        /// <summary>
        /// The includeImage default of false is compiled into each C# caller of this interface and
        /// is not carried in service metadata, so proxies generated from metadata must pass it.
        /// </summary>
        [OperationContract]
        User GetUser(string userId, bool includeImage = false);
        [OperationContract]
        void UpdateUser(LocalUser u);
        [OperationContract]
        bool ChangeMyPassword(ChangePassword changePassword);
        [OperationContract]
        bool ChangeMyAccountImage(byte[] image);
        [OperationContract]
        void AddUser(LocalUser u);
        /// <summary>
        /// Applies one enabled flag to every id in the list; SetUsersGroup and SetGroup below split
        /// group changes the same way, into a batch form and a single-user form.
        /// </summary>
        [OperationContract]
        void SetUsersEnabled(List<string> userIds, bool enabled);
        [OperationContract]
        void SetUsersGroup(List<string> userIds, CommunicatorGroup group);
        [OperationContract]
        void SetGroup(string userId, CommunicatorGroup group);
        [OperationContract]
        void DeleteUser(string userId);
        [OperationContract]
        void RestoreUser(string userId);
        /// <summary>
        /// As with GetUser, the null default for sourceName exists only for C# callers compiled
        /// against this interface.
        /// </summary>
        [OperationContract]
        void SynchronizeUsers(string sourceName = null);

        #endregion

        #region Conversations

        /// <summary>
        /// Returns the created Conversation; the conversation operations that follow identify it by
        /// its int id.
        /// </summary>
        [OperationContract]
        Conversation StartConversation(List<string> userIds);
        [OperationContract]
        Conversation GetConversation(int id);
        [OperationContract]
        void JoinConversation(int conversationId);
        [OperationContract]
        void Invite(int conversationId, List<string> userIds);
        [OperationContract]
        void LeaveConversation(int conversationId);
        [OperationContract]
        List<Conversation> GetLastConversations();
        /// <summary>
        /// Marked two-way explicitly, so the caller blocks until the server has handled the read
        /// and sees any fault it raises.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        void ReadConversation(int conversationId);

        #endregion

        #region Messages
        [OperationContract]
        SendMessageResult SendMessage(int conversationId, string message);
        /// <summary>
        /// Posts a file offer into a conversation by file name and ticket Guid; the bool reply
        /// reports the outcome to the sender.
        /// </summary>
        [OperationContract]
        bool SendDownloadTicket(int conversationId, string fileName, Guid downloadTicketId);
        [OperationContract]
        List<Message> GetMessagesForConversation(int conversationId);
        /// <summary>
        /// Also two-way, so each typing report waits for the server's reply.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        void ReportUserTyping(int conversationId);

        #endregion

        #region Status

        [OperationContract]
        void SetStatus(Status s);
        /// <summary>
        /// One-way, unlike SetStatus above: the client does not wait and receives no fault if the
        /// server fails.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetStatusText(string text);
        /// <summary>
        /// Returns statuses keyed by string, the same shape that the OnStatusesChanged callback
        /// pushes.
        /// </summary>
        [OperationContract]
        Dictionary<string, Status> GetUserStatuses();

        #endregion

        #region Contacts

        [OperationContract]
        List<Contact> GetFavoriteContacts();
        /// <summary>
        /// A dictionary holds each key once, so a call can pair each key with only one value.
        /// </summary>
        [OperationContract]
        void UpdateFavoriteContacts(Dictionary<string, string> contactGroupPair);

        #endregion

        #region Statement

        [OperationContract]
        List<Statement> GetStatements();
        [OperationContract]
        List<Statement> GetLastStatements();
        [OperationContract]
        Statement GetStatement(int statementId);
        [OperationContract]
        List<StatementSignature> GetStatementSignatures(int statementId);
        [OperationContract]
        void SignStatement(int statementId);
        /// <summary>
        /// expiration and publishDate are nullable, so either can be null; the images travel inside
        /// the same call.
        /// </summary>
        [OperationContract]
        void CreateStatement(string content, bool isImportant, List<string> userIds, string title, DateTime? expiration, DateTime? publishDate, List<DBImage> images);
        [OperationContract]
        void RemoveStatement(int statementId);

        #endregion

        #region Welcome Messages
        [OperationContract]
        List<WelcomeMessage> GetWelcomeMessages(bool onlyActive);
        [OperationContract]
        WelcomeMessage GetWelcomeMessage(int messageId);
        [OperationContract]
        void CreateWelcomeMessage(string title, string text, List<DBImage> images, bool isActive);
        [OperationContract]
        void RemoveWelcomeMessage(int messageId);
        [OperationContract]
        void UpdateWelcomeMessage(WelcomeMessage msg);

        #endregion

        [OperationContract]
        void SetGroupsEnabled(List<string> ids, bool enabled);

        #region Settings

        [OperationContract]
        Settings GetSettings();
        [OperationContract]
        ClientSettings GetClientSettings();
        [OperationContract]
        ServerSettings GetServerSettings();
        [OperationContract]
        VideoSettings GetVideoSettings();
        [OperationContract]
        AllClientSideSettings GetAllClientSettings();
        [OperationContract]
        string GetDownloadServerAddress();

        /// <summary>
        /// Two-way with a bool reply, so a completed call also shows that the session channel still
        /// works.
        /// </summary>
        [OperationContract]
        bool IsAlive();
        #endregion

        /// <summary>
        /// Declared with the SettingBase type, so any settings subtype known to the serializer can
        /// be sent through this one operation.
        /// </summary>
        [OperationContract]
        void UpdateSettings(SettingBase settings);
        [OperationContract]
        void UpdateGlobalKey(string previous, string current);
        [OperationContract]
        bool TestEmailSettings(EMailSettings settings);
        
        /// <summary>
        /// Runs a LINQ query sent as a Remote.Linq expression tree and returns rows as Aqua dynamic
        /// objects rather than typed entities.
        /// </summary>
        [OperationContract]
        IEnumerable<Aqua.Dynamic.DynamicObject> ExecuteQuery(Remote.Linq.Expressions.Expression queryExpression);
        [OperationContract]
        void UpdateCDKey(string key);
        [OperationContract]
        Settings GetLicenseInfo();
        [OperationContract]
        AcquirerParameters GetAcquirerParameters(Guid id);
        /// <summary>
        /// Edit and add both return a validation result that callers check to learn whether the
        /// parameters were accepted.
        /// </summary>
        [OperationContract]
        AcquirerValidationResult EditAcquirerParameters(AcquirerParameters parameter);
        [OperationContract]
        AcquirerValidationResult AddAcquirerParameters(AcquirerParameters parameter);
        [OperationContract]
        void DeleteAcquirerParameters(Guid id);
        /// <summary>
        /// The whole package travels as one byte array inside the message, so the binding's message
        /// size limits bound its size.
        /// </summary>
        [OperationContract]
        void UploadClientPackage(string packageName, byte[] bytes);

        [OperationContract]
        void UpdateGroup(EFUserGroup group);
        [OperationContract]
        void DeleteGroup(string id);
        [OperationContract]
        void AddGroup(EFUserGroup group);
        /// <summary>
        /// Assigns every listed user to the single group identified by the Guid.
        /// </summary>
        [OperationContract]
        void AssignGroup(List<string> userIds, Guid groupId);
        [OperationContract]
        void AddOU(EFOrganizationalUnit ou);
        [OperationContract]
        void UpdateOU(EFOrganizationalUnit ou);
        [OperationContract]
        void AssignOU(List<string> userIds, Guid ouId);
        [OperationContract]
        void RemoveOU(Guid id);
        [OperationContract]
        void SetOUsEnabled(List<string> ids, bool enabled); 
        [OperationContract]
        List<OrganizationalUnit> GetActiveOUs();
        [OperationContract]
        List<UserGroup> GetActiveGroups();
        [OperationContract]
        List<ITMHelpdeskCategory> GetHelpdeskCategories();
        [OperationContract]
        void CreateHelpdeskProblem(Guid engineerId, Guid problematicUserId, int categoryId, string topic, string entry);
        /// <summary>
        /// Returns a list of appointments even though one is passed in, while UpdateAppointment
        /// returns a single one.
        /// </summary>
        [OperationContract]
        List<AppointmentDTO> CreateAppointment(AppointmentDTO appointment, List<string> participantsIds);
        [OperationContract]
        AppointmentDTO UpdateAppointment(AppointmentDTO appointment, List<string> participantsIds);
        /// <summary>
        /// removeWholeSeries chooses between removing only this appointment and removing its whole
        /// series.
        /// </summary>
        [OperationContract]
        void RemoveAppointment(int id, bool removeWholeSeries);
        [OperationContract]
        List<AppointmentDTO> GetAppointments(CalendarFilterDTO filter);
        [OperationContract]
        List<AppointmentDTO> GetAppointmentsFromCalendar(int calendarId, CalendarFilterDTO filter);
        [OperationContract]
        void UpdateCalendarPermissions(int calendarId, List<CalendarPermissionDTO> permissions);
        [OperationContract]
        List<CalendarDTO> GetMyCalendars();
        [OperationContract]
        AppointmentCycleDTO GetAppointmentCycle(int id);
        /// <summary>
        /// Takes an InvitationStatus value: Default, Accepted or Rejected.
        /// </summary>
        [OperationContract]
        void UpdateAppointmentInvitationStatus(int id, InvitationStatus status);
        [OperationContract]
        void UpdateAppointmentDiscardStatus(int id, DiscardStatus status);

        /// <summary>
        /// Two-way with no result, so the caller waits for the whole migration and sees any fault
        /// it raises.
        /// </summary>
        [OperationContract]
        void MigrateDataFromSqlCeToPostgreSql();

        [OperationContract]
        void MigrateDataFromSqlCeToPostgreSqlFix();
        #endregion
    }
}
