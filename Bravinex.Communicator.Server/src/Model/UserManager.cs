using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using Bravinex.Communicator.Server.Model.Clients;
using Bravinex.Communicator.Server.Model.Connectivity;
using Bravinex.Communicator.Server.Model.Setting;
using Bravinex.Communicator.Server.Model.Synchronizable;
using Bravinex.Communicator.Server.Model.Synchronizable.DataAcquirers;
using Bravinex.Communicator.Server.Model.SynchronizationMethods.Groups;
using Bravinex.Communicator.Server.Service.ITManager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.ServiceModel;

namespace Bravinex.Communicator.Server.Model
{
    /// <summary>
    /// The users with their groups and organisational units, kept in the database and, for users,
    /// in memory too; the presence of the logged-in ones; and the user sources they are
    /// synchronized from.
    /// </summary>
    public class UserManager
    {
        private readonly SettingsManager settingsManager;
        private readonly ClientManager clientManager;
        private readonly ConcurrentDictionary<string, Status> statuses = new ConcurrentDictionary<string, Status>();
        private UserGroupContainer groups;
        private OrganizationalUnitContainer units;
        private UserContainer users;

        public UserManager(SettingsManager settingsManager, ClientManager clientManager)
        {
            this.settingsManager = settingsManager;
            this.clientManager = clientManager;
            var sources = ActiveSources();
            units = new OrganizationalUnitContainer(OrganizationalUnitAcquirers(sources));
            groups = new UserGroupContainer(GroupAcquirers(sources));
            users = new UserContainer(settingsManager.Settings, UserAcquirers(sources), groups);
        }

        public ConcurrentDictionary<string, EFUser> AllUsers => users.Items;

        /// <summary>
        /// The user whose credentials the current call carries, as the validator accepted them.
        /// </summary>
        public EFUser CurrentUser()
        {
            var properties = OperationContext.Current?.IncomingMessageProperties;
            if (properties != null && properties.TryGetValue(CredentialsInvoker.UserIdProperty, out var userId))
            {
                return GetUserById((string)userId);
            }
            return null;
        }

        public EFUser GetUserById(string userId)
        {
            return userId == null ? null : users.GetUserById(userId);
        }

        public EFUser GetUserByName(string name, bool onlyActive = false)
        {
            return users.GetUserByName(name, onlyActive);
        }

        public IEnumerable<EFUser> GetUsersByIds(List<string> userIds)
        {
            return users.GetUsersByIds(userIds);
        }

        #region Presence

        /// <summary>
        /// Every user's presence: Online for a logged-in user who set none, Offline for the others.
        /// </summary>
        public Dictionary<string, Status> GetUserStatuses()
        {
            return AllUsers.Keys.ToDictionary(id => id, id => clientManager.IsRegistred(id)
                ? statuses.TryGetValue(id, out var status) ? status : Status.Online
                : Status.Offline);
        }

        public void SetStatus(Status status)
        {
            var userId = CurrentUser().UserId;
            statuses[userId] = status;
            NotifyOthers(userId, c => c.OnStatusChanged(userId, status));
        }

        /// <summary>
        /// Tells the others that a user whose client is gone is offline.
        /// </summary>
        public void SetOffline(string userId)
        {
            NotifyOthers(userId, c => c.OnStatusChanged(userId, Status.Offline));
        }

        public void SetStatusText(string text)
        {
            var userId = CurrentUser().UserId;
            users.SetUserTextStatus(userId, text);
            NotifyOthers(userId, c => c.OnStatusTextChanged(userId, text));
        }

        private void NotifyOthers(string userId, Action<Common.Abstract.IUserCallback> notification)
        {
            foreach (var client in clientManager.GetClients(AllUsers.Keys.Where(id => id != userId)))
            {
                client.Notify(notification);
            }
        }

        #endregion

        #region Users

        public void AddUser(LocalUser user)
        {
            users.AddUser(user);
            var mail = settingsManager.Settings.EMailSettings;
            if (settingsManager.Settings.GeneralSettings.NotifyUserCreate && !string.IsNullOrEmpty(user.Email))
            {
                new MailSender(mail).SendMail(user.Email, MailingStrings.NewUserTitle, mail.GetEmailText(user.DisplayName, user.Name, user.Password));
            }
        }

        public void UpdateUser(LocalUser user)
        {
            users.UpdateLocalUser(user);
            var mail = settingsManager.Settings.EMailSettings;
            if (settingsManager.Settings.GeneralSettings.NotifyUserChange && !string.IsNullOrEmpty(user.Email))
            {
                new MailSender(mail).SendMail(user.Email, MailingStrings.EditUserTitle, mail.GetEmailEditText(user.DisplayName, user.Name, user.Password));
            }
        }

        public void DeleteUser(string userId)
        {
            users.RemoveUser(userId);
        }

        public void RestoreUser(string userId)
        {
            using (var repo = new EFUserRepository())
            {
                repo.Restore(repo.GetById(userId));
            }
            AllUsers[userId].IsDeleted = false;
        }

        public void EnableUsers(List<string> userIds, bool enabled)
        {
            userIds.ForEach(id => users.SetUserActive(id, enabled));
        }

        public void SetGroup(string userId, CommunicatorGroup group)
        {
            users.SetGroupForUser(userId, group);
        }

        public void SetUsersGroup(List<string> userIds, CommunicatorGroup group)
        {
            userIds.ForEach(id => users.SetGroupForUser(id, group));
        }

        /// <summary>
        /// A local user's password changes when the old one matches; an ITManager user's is changed
        /// in ITManager. Other users' passwords belong to their domain.
        /// </summary>
        public bool ChangePassword(string userId, ChangePassword change)
        {
            var user = GetUserById(userId);
            if (user is EFLocalUser)
            {
                using (var repo = new EFUserRepository())
                {
                    var stored = (EFLocalUser)repo.GetById(userId);
                    if (stored.Password != change.OldPassword)
                    {
                        return false;
                    }
                    stored.Password = change.NewPassword;
                    repo.SaveChanges();
                }
                ((EFLocalUser)user).Password = change.NewPassword;
                return true;
            }
            if (user is EFITMUser)
            {
                var source = settingsManager.Settings.DataSourcesSettings.AcquirersParameters.OfType<ITMUserAcquirerParameters>().FirstOrDefault();
                using (var downloader = new ITMDataDownloader(source.ToConnectionString()))
                {
                    return downloader.ChangePassword(user.Name, change.NewPassword, change.OldPassword);
                }
            }
            return false;
        }

        /// <summary>
        /// Null removes the image.
        /// </summary>
        public bool ChangeAccountImage(string userId, byte[] image)
        {
            using (var repo = new EFUserRepository())
            {
                var user = repo.ItemsWithImages.First(u => u.UserId == userId);
                if (user.AccountImage != null && image == null)
                {
                    repo.context.Images.Remove(user.AccountImage);
                    user.AccountImage = null;
                }
                else if (user.AccountImage != null)
                {
                    user.AccountImage.Data = image;
                }
                else if (image != null)
                {
                    user.AccountImage = new EFImage(image);
                }
                repo.SaveChanges();
                AllUsers[userId].AccountImage = user.AccountImage;
            }
            return true;
        }

        #endregion

        #region Groups

        public List<UserGroup> GetActiveGroups()
        {
            using (var context = MessengerContextFactory.Create())
            {
                return context.UserGroups.Where(g => g.IsEnabled).OrderBy(g => g.Name).ToList().ConvertAll(g => new UserGroup(g));
            }
        }

        public void AddGroup(EFUserGroup group)
        {
            using (var context = MessengerContextFactory.Create())
            {
                if (group.Id == Guid.Empty)
                {
                    group.Id = Guid.NewGuid();
                }
                group.Source = EntitySource.User;
                context.UserGroups.Add(group);
                context.SaveChanges();
            }
        }

        public void UpdateGroup(EFUserGroup group)
        {
            using (var context = MessengerContextFactory.Create())
            {
                var stored = context.UserGroups.Find(group.Id);
                stored.Name = group.Name;
                stored.IsEnabled = group.IsEnabled;
                stored.IsCustom = group.IsCustom;
                context.SaveChanges();
            }
        }

        public void DeleteGroup(string id)
        {
            using (var context = MessengerContextFactory.Create())
            {
                context.UserGroups.Remove(context.UserGroups.Find(Guid.Parse(id)));
                context.SaveChanges();
            }
            ReloadUsers(AllUsers.Values.Where(u => u.UserGroups.Any(g => g.Id.ToString() == id)).Select(u => u.UserId).ToList());
        }

        /// <summary>
        /// The group's members become exactly the given users.
        /// </summary>
        public void AssignGroup(List<string> userIds, Guid groupId)
        {
            List<string> changed;
            using (var context = MessengerContextFactory.Create())
            {
                var group = context.UserGroups.Find(groupId);
                var users = context.Users.Include(u => u.UserGroups).Where(u => userIds.Contains(u.UserId) || u.UserGroups.Any(g => g.Id == groupId)).ToList();
                foreach (var user in users)
                {
                    if (!userIds.Contains(user.UserId))
                    {
                        user.UserGroups.Remove(group);
                    }
                    else if (!user.UserGroups.Any(g => g.Id == groupId))
                    {
                        user.UserGroups.Add(group);
                    }
                }
                context.SaveChanges();
                changed = users.Select(u => u.UserId).ToList();
            }
            ReloadUsers(changed);
        }

        public void EnableGroups(List<string> ids, bool enabled)
        {
            using (var context = MessengerContextFactory.Create())
            {
                var guids = ids.Select(Guid.Parse).ToList();
                context.UserGroups.Where(g => guids.Contains(g.Id)).ToList().ForEach(g => g.IsEnabled = enabled);
                context.SaveChanges();
            }
        }

        #endregion

        #region Organizational units

        public List<OrganizationalUnit> GetActiveOUs()
        {
            using (var context = MessengerContextFactory.Create())
            {
                return context.OrganizationalUnits.Where(o => o.IsEnabled).OrderBy(o => o.Name).ToList().ConvertAll(o => new OrganizationalUnit(o));
            }
        }

        public void AddOU(EFOrganizationalUnit unit)
        {
            using (var context = MessengerContextFactory.Create())
            {
                if (unit.Id == Guid.Empty)
                {
                    unit.Id = Guid.NewGuid();
                }
                unit.Source = EntitySource.User;
                context.OrganizationalUnits.Add(unit);
                context.SaveChanges();
            }
        }

        public void UpdateOU(EFOrganizationalUnit unit)
        {
            using (var context = MessengerContextFactory.Create())
            {
                var stored = context.OrganizationalUnits.Find(unit.Id);
                stored.Name = unit.Name;
                stored.ParentId = unit.ParentId;
                stored.IsEnabled = unit.IsEnabled;
                stored.IsCustom = unit.IsCustom;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// The unit's users and child units are left without a unit.
        /// </summary>
        public void RemoveOU(Guid id)
        {
            List<string> members;
            using (var context = MessengerContextFactory.Create())
            {
                var memberUsers = context.Users.Where(u => u.OrganizationalUnitId == id).ToList();
                memberUsers.ForEach(u => u.OrganizationalUnitId = null);
                context.OrganizationalUnits.Where(o => o.ParentId == id).ToList().ForEach(o => o.ParentId = null);
                context.OrganizationalUnits.Remove(context.OrganizationalUnits.Find(id));
                context.SaveChanges();
                members = memberUsers.Select(u => u.UserId).ToList();
            }
            ReloadUsers(members);
        }

        /// <summary>
        /// The unit's users become exactly the given users; the others leave it.
        /// </summary>
        public void AssignOU(List<string> userIds, Guid ouId)
        {
            List<string> changed;
            using (var context = MessengerContextFactory.Create())
            {
                var users = context.Users.Where(u => userIds.Contains(u.UserId) || u.OrganizationalUnitId == ouId).ToList();
                users.ForEach(u => u.OrganizationalUnitId = userIds.Contains(u.UserId) ? ouId : (Guid?)null);
                context.SaveChanges();
                changed = users.Select(u => u.UserId).ToList();
            }
            ReloadUsers(changed);
        }

        public void EnableOUs(List<string> ids, bool enabled)
        {
            using (var context = MessengerContextFactory.Create())
            {
                var guids = ids.Select(Guid.Parse).ToList();
                context.OrganizationalUnits.Where(o => guids.Contains(o.Id)).ToList().ForEach(o => o.IsEnabled = enabled);
                context.SaveChanges();
            }
        }

        #endregion

        #region Sources

        /// <summary>
        /// Synchronizes units, groups and users from the sources the settings name now.
        /// </summary>
        public void RefreshUsers()
        {
            UpdateDataAcquirers();
            units.Synchronize();
            groups.Synchronize();
            users.Synchronize();
        }

        public AcquirerValidationResult ValidateUserAcquirer(AcquirerParameters parameters)
        {
            return users.ValidateAcquirer(parameters);
        }

        /// <summary>
        /// Takes the sources as the settings now name them, for the next synchronization.
        /// </summary>
        public void UpdateDataAcquirers()
        {
            var sources = ActiveSources();
            units.Update(OrganizationalUnitAcquirers(sources));
            groups.Update(GroupAcquirers(sources));
            users.Update(UserAcquirers(sources));
        }

        private List<AcquirerParameters> ActiveSources()
        {
            return settingsManager.Settings.DataSourcesSettings.AcquirersParameters.Where(p => p.IsActive).ToList();
        }

        private static List<DataAcquirer<EFUser>> UserAcquirers(List<AcquirerParameters> sources)
        {
            var acquirers = new List<DataAcquirer<EFUser>>();
            acquirers.AddRange(sources.OfType<LocalUserAcquirerParameters>().Select(p => new LocalUserAcquirer(p)));
            acquirers.AddRange(sources.OfType<DomainUserAcquirerParameters>().Select(p => new DomainUserAcquirer(p)));
            acquirers.AddRange(sources.OfType<ITMUserAcquirerParameters>().Select(p => new ITMUserAcquirer(p)));
            return acquirers;
        }

        private static List<DataAcquirer<EFUserGroup>> GroupAcquirers(List<AcquirerParameters> sources)
        {
            var acquirers = new List<DataAcquirer<EFUserGroup>>();
            acquirers.AddRange(sources.OfType<DomainUserAcquirerParameters>().Select(p => new DomainGroupAcquirer(p)));
            acquirers.AddRange(sources.OfType<ITMUserAcquirerParameters>().Select(p => new ITMGroupAcquirer(p)));
            return acquirers;
        }

        private static List<DataAcquirer<EFOrganizationalUnit>> OrganizationalUnitAcquirers(List<AcquirerParameters> sources)
        {
            var acquirers = new List<DataAcquirer<EFOrganizationalUnit>>();
            acquirers.AddRange(sources.OfType<DomainUserAcquirerParameters>().Select(p => new DomainOrganizationalUnitAcquirer(p)));
            acquirers.AddRange(sources.OfType<ITMUserAcquirerParameters>().Select(p => new ITMOrganizationalUnitAcquirer(p)));
            return acquirers;
        }

        #endregion

        /// <summary>
        /// Reads the users again, with their images and groups, into the users in memory.
        /// </summary>
        private void ReloadUsers(List<string> userIds)
        {
            using (var repo = new EFUserRepository())
            {
                foreach (var user in repo.ItemsWithImagesAndGroups.Where(u => userIds.Contains(u.UserId)).ToList())
                {
                    AllUsers[user.UserId] = user;
                }
            }
        }
    }
}
