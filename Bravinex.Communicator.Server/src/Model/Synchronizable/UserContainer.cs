/*
 * Keeps an in-memory map of users keyed by UserId in step with the database, using user records
 * pulled from a list of data acquirers. Synchronize gathers records from every acquirer under a
 * static lock and hands them to UpdateDatabase. UpdateDatabase first switches the stored type of
 * users whose class changed, then updates or inserts each user, may deactivate domain users that
 * were not returned, and finally reloads Items from the database. The single-user methods write
 * one change through a repository and then patch the same entry in Items. Lookups read only Items,
 * never the database.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.DAL.Abstract;
using Bravinex.Communicator.DAL.Concrete;
using Bravinex.Communicator.Server.Model.Synchronizable.DataAcquirers;
using Bravinex.Communicator.Server.Model.SynchronizationMethods.Groups;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using Bravinex.Communicator.Common.SharedModel;
using System.Linq;
using System.ServiceModel;
using Bravinex.Communicator.Common.DBEntities;

namespace Bravinex.Communicator.Server.Model.Synchronizable
{
    public class UserContainer : SynchronizableContainer<EFUser>
    {
        /// <summary>
        /// Supplies the current group list to any DomainUserAcquirer before it loads. It is null
        /// when the constructor's optional argument is omitted, and it must not be null if a
        /// DomainUserAcquirer is configured, because Synchronize reads groups.Items.
        /// </summary>
        private UserGroupContainer groups;
        private readonly EMailSettings mailSetting;
        private readonly SynchronizationSettings settings;

        /// <summary>
        /// Static, so one synchronization at a time runs across every UserContainer instance, not
        /// just this one.
        /// </summary>
        private static object @lock = new object();

        /// <summary>
        /// Construction is not cheap: once Items is ready, it calls Synchronize, which loads from
        /// every acquirer and writes to the database.
        /// </summary>
        public UserContainer(Settings allSettings, List<DataAcquirer<EFUser>> DataAcquirers, UserGroupContainer syncGroups = null) : base(DataAcquirers)
        {
            settings = allSettings.SynchronizationSettings;
            mailSetting = allSettings.EMailSettings;
            // Keeps whatever Items the base already holds and creates an empty dictionary only
            // when there is none or it is empty.
            if (Items == null || !Items.Any())
            {
                Items = new System.Collections.Concurrent.ConcurrentDictionary<string, EFUser>();
            }
            groups = syncGroups;
            Synchronize();
        }

        /// <summary>
        /// Only swaps the acquirer list. Nothing is loaded until the next Synchronize call.
        /// </summary>
        public void Update(List<DataAcquirer<EFUser>> DataAcquirers)
        {
            this.DataAcquirers = DataAcquirers;
        }

        public override void Synchronize()
        {
            lock (@lock)
            {
                // Keyed by UserId, so a later acquirer overwrites an earlier one. If acquirers A
                // and B both return "u1", B's record is kept, stamped with B's Id.
                var users = new Dictionary<string, EFUser>();
                foreach (var acquirer in DataAcquirers)
                {
                    // The domain acquirer gets a snapshot of the groups taken just before its
                    // LoadData call.
                    if (acquirer is DomainUserAcquirer)
                    {
                        (acquirer as DomainUserAcquirer).Groups = groups.Items.Values.ToList();
                    }

                    var items = acquirer.LoadData();
                    // A null or empty result from an acquirer adds nothing, and the next acquirer
                    // runs as normal.
                    if (items != null && items.Any())
                    {
                        foreach (var item in items)
                        {
                            item.SourceId = acquirer.Id.ToString();

                            users[item.UserId] = item;
                        }
                    }
                }
                // Runs inside the lock, so database reconciliation and the reload of Items are not
                // interleaved with another synchronization.
                UpdateDatabase(users);
            }
        }

        /// <summary>
        /// Makes three repository passes and then reloads Items. A null users argument skips the
        /// first two passes, but the later steps still run.
        /// </summary>
        public void UpdateDatabase(Dictionary<string, EFUser> users)
        {
            if (users != null)
            {
                using (var repo = new EFUserRepository())
                {
                    // A read-only snapshot, used only to compare each stored user's concrete type
                    // with the incoming one.
                    var dbUsers = repo.Items.AsNoTracking().ToList();
                    foreach (var user in users)
                    {
                        var u = dbUsers.FirstOrDefault(e => e.UserId == user.Value.UserId);
                        // Handles a user whose class differs from the stored one, for example a
                        // stored EFDomainUser arriving as EFITMUser. The type column is rewritten
                        // with direct SQL, which also sets HasHelpeskRights to true, instead of
                        // going through the entity.
                        if (u != null && u.GetType().Name != user.Value.GetType().Name)
                        {
                            // The PostgreSQL context needs quoted identifiers under the dbo schema
                            // and a boolean literal. Other providers take unquoted names and 1.
                            if (repo.context is DAL.PostgreMessengerContext)
                            {
                                repo.context.Database.ExecuteSqlCommand(@"UPDATE dbo.""EFUser"" SET ""HasHelpeskRights"" = true, ""Discriminator"" = {0} WHERE ""UserId"" = {1}", user.Value.GetType().Name, u.UserId);
                            }
                            else
                            {
                                repo.context.Database.ExecuteSqlCommand(@"UPDATE EFUser SET HasHelpeskRights=1, Discriminator = {0} WHERE UserId = {1}", user.Value.GetType().Name, u.UserId);
                            }
                        }
                    }
                }

                // A fresh repository, so the entities loaded here already reflect any
                // Discriminator changes made by the first pass.
                using (var repo = new EFUserRepository())
                {
                    var dbUsers = repo.ItemsWithImagesAndGroupsAndOU.ToList();
                    // All images are loaded so that an image being removed can be found as a
                    // tracked entity in this context.
                    var imgs = repo.UserImages.ToList();

                    foreach (var u in users)
                    {
                        var item = u.Value;
                        var existingUser = dbUsers.FirstOrDefault(u0 => u0.UserId == item.UserId);
                        if (existingUser != null)
                        {
                            // Users that IsEqual reports as unchanged are skipped completely, so
                            // no update is issued for them.
                            if (!existingUser.IsEqual(item))
                            {
                                // Four image cases. Old and new: the data is overwritten in place.
                                // Old only: the image row is deleted and the link cleared. New
                                // only: the incoming image is attached. Neither: nothing changes.
                                bool oldImageNotNull = existingUser.AccountImage != null;
                                bool newImageNotNull = item.AccountImage?.Data != null;
                                if (oldImageNotNull)
                                {
                                    if (newImageNotNull)
                                    {
                                        existingUser.AccountImage.Data = item.AccountImage.Data;
                                    }
                                    else
                                    {
                                        var i = imgs.FirstOrDefault(img => img.ImageId == existingUser.AccountImage.ImageId);
                                        repo.context.Images.Remove(i);
                                        existingUser.AccountImage = null;
                                    }
                                }
                                else if (!oldImageNotNull && newImageNotNull)
                                {
                                    existingUser.AccountImage = item.AccountImage;
                                }

                                existingUser.Description = item.Description;
                                existingUser.DisplayName = item.DisplayName;
                                existingUser.Email = item.Email;
                                existingUser.GroupName = item.GroupName;
                                existingUser.Initials = item.Initials;
                                existingUser.Name = item.Name;
                                existingUser.Office = item.Office;
                                existingUser.Title = item.Title;
                                existingUser.Phone = item.Phone;
                                existingUser.Phone2 = item.Phone2;
                                existingUser.WebPage = item.WebPage;
                                existingUser.ManagerId = item.ManagerId;
                                existingUser.SourceId = item.SourceId;
                                // The helpdesk flag is copied only when both the stored and the
                                // incoming user are EFITMUser.
                                if (existingUser is EFITMUser eUser)
                                {
                                    if (item is EFITMUser itmUser)
                                    {
                                        eUser.HasHelpeskRights = itmUser.HasHelpeskRights;
                                    }
                                }
                                // The unit changes only if the incoming id exists and the current
                                // unit is not custom, unless the new one is custom too. A custom
                                // current unit with a non-custom incoming one is kept. An unknown
                                // incoming id leaves the unit as it is.
                                var ou = repo.context.OrganizationalUnits.Find(item.OrganizationalUnitId);
                                var exOu = existingUser.OrganizationalUnit;
                                bool exOuCustom = exOu?.IsCustom ?? false;
                                bool ouCustom = ou?.IsCustom ?? false;
                                if (!exOuCustom || ouCustom)
                                {
                                    if (ou != null)
                                    {
                                        existingUser.OrganizationalUnitId = item.OrganizationalUnitId;
                                    }
                                }
                                // remove unnecessary
                                var userGroupsToRemove = existingUser.UserGroups.Where(eg => !item.UserGroups.Any(i => i.Id == eg.Id)).ToList();
                                // Groups are matched by Id in both directions. Groups to add are
                                // fetched from this context, so tracked database groups are linked
                                // rather than the incoming copies.
                                var userGroupsToAdd = item.UserGroups.Where(eg => !existingUser.UserGroups.Any(i => i.Id == eg.Id)).ToList();

                                userGroupsToRemove.ForEach(d => existingUser.UserGroups.Remove(d));
                                if (userGroupsToAdd.Any())
                                {
                                    var toAddIds = userGroupsToAdd.Select(a => a.Id).ToList();
                                    var groupsToAdd = repo.context.UserGroups.Where(g => toAddIds.Contains(g.Id)).ToList();
                                    groupsToAdd.ForEach(a => existingUser.UserGroups.Add(a));
                                }
                                repo.Update(existingUser);
                            }
                        }
                        else
                        {
                            // A new user becomes active only when the setting says so. Otherwise
                            // IsActive keeps the value from the acquirer.
                            if (settings.AutoActivateNewUsers)
                            {
                                item.IsActive = true;
                            }
                            // Replaces the incoming group objects with the database ones that have
                            // the same ids. Any id missing from the database is dropped from the
                            // user.
                            var ids = item.UserGroups.Select(g => g.Id).ToList();
                            var groupsQueryable = repo.context.UserGroups.Where(g => ids.Contains(g.Id));
                            var groups = groupsQueryable.ToList();
                            item.UserGroups.Clear();
                            groups.ForEach(ug => item.UserGroups.Add(ug));

                            repo.Add(item);

                            // Each inserted user also gets an empty favourite-contacts record,
                            // saved through its own repository.
                            using (var fcRepo = new EFFavoriteContactsRepository())
                            {
                                fcRepo.Add(new EFFavoriteContacts { Owner = item });
                            }
                        }
                    }
                }
            }
            // Any exception in this block is discarded, so the reload of Items below still runs.
            if (settings.AutoDisableNotSynchronizedUsers)
            {
                try
                {
                    using (var repo = new EFUserRepository())
                    {
                        var dbUsers = repo.ItemsWithImagesAndGroupsAndOU.ToList();

                        // Deactivation runs only when more domain users were gathered than there
                        // are DomainUserAcquirers, or 1 when DataAcquirers is null. With two
                        // domain acquirers, 2 users skip it and 3 users run it.
                        if (users.Values.Where(u => u is EFDomainUser).Count() > 0)
                        {
                            if (users.Values.Where(u => u is EFDomainUser).Count() > (DataAcquirers?.OfType<DomainUserAcquirer>().Count() ?? 1))
                            {
                                DisableUsersOutsideGroup(dbUsers.Where(u => u is EFDomainUser), users.Values.Where(u => u is EFDomainUser));
                            }
                        }
                        // The IsActive changes were made on entities tracked by this repository,
                        // so this call is what saves them.
                        repo.SaveChanges();
                    }
                }
                catch { }
            }

            // update with changes
            using (var repo = new EFUserRepository())
            {
                // Overwrites or adds an entry for each database user. Keys already in Items that
                // are no longer in the database stay there.
                foreach (var item in repo.ItemsWithImagesAndGroups.ToList())
                {
                    Items[item.UserId] = item;
                }
            }
        }

        /// <summary>
        /// Sets IsActive to false on every user whose UserId is not in usersInGroup. It never
        /// reactivates anyone and does not save. The caller does that.
        /// </summary>
        private void DisableUsersOutsideGroup(IEnumerable<EFUser> users, IEnumerable<EFUser> usersInGroup)
        {
            var ids = usersInGroup.Select(u => u.UserId);
            foreach (var user in users)
            {
                var id = user.UserId;
                if (!ids.Contains(id))
                {
                    user.IsActive = false;
                }
            }
        }

        /// <summary>
        /// The name check is case-insensitive and covers every cached user, including inactive
        /// ones. A clash throws a FaultException with the code "UserManagement" before anything is
        /// written.
        /// </summary>
        public void AddUser(LocalUser u)
        {
            if (GetUserByName(u.Name) != null)
            {
                throw new FaultException("Użytkownik o tej nazwie już istnieje.", new FaultCode("UserManagement"));
            }
            try
            {
                EFLocalUser user = null;
                using (var repo = new EFUserRepository())
                {
                    // The id is a new GUID string, and an EFImage is always created, even when the
                    // supplied image data is null.
                    user = new EFLocalUser
                    {
                        UserId = System.Guid.NewGuid().ToString(),
                        Name = u.Name,
                        Initials = u.Initials,
                        DisplayName = u.DisplayName,
                        Description = u.Description,
                        Office = u.Office,
                        Phone = u.Phone,
                        Phone2 = u.Phone2,
                        Email = u.Email,
                        WebPage = u.WebPage,
                        GroupName = u.GroupName,
                        StatusText = u.StatusText,
                        AccountImage = new EFImage { Data = u.AccountImage },
                        Password = u.Password,
                        ManagerId = u.ManagerId,
                        Group = u.Group,
                        IsActive = u.IsActive
                    };
                    repo.Add(user);
                }

                using (var fcRepo = new EFFavoriteContactsRepository())
                {
                    fcRepo.Add(new EFFavoriteContacts { Owner = user });
                }

                // The cache is updated only after both the user and the favourite-contacts record
                // have been added.
                Items.TryAdd(user.UserId, user);
            }
            catch { throw; }
        }

        /// <summary>
        /// Reads only the cache and returns null when the id is not present.
        /// </summary>
        public EFUser GetUserById(string userId)
        {
            EFUser u = new EFUser();
            if (Items.TryGetValue(userId, out u))
            {
                return u;
            }
            return null;
        }

        /// <summary>
        /// Case-insensitive match on Name. With onlyActive set, IsActive must be true. If several
        /// users share a name, the one returned depends on dictionary enumeration order.
        /// </summary>
        public EFUser GetUserByName(string name, bool onlyActive = false)
        {
            if (Items != null)
            {
                KeyValuePair<string, EFUser> user;
                if (onlyActive)
                {
                    user = Items.FirstOrDefault(u => u.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && u.Value.IsActive == true);
                }
                else
                {
                    user = Items.FirstOrDefault(u => u.Value.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                }
                // When nothing matches, FirstOrDefault returns a default pair whose Value is null.
                return user.Value;
            }
            return null;
        }

        /// <summary>
        /// The id must belong to an EFLocalUser in the database. Otherwise the cast yields null and
        /// the first assignment throws.
        /// </summary>
        public void UpdateLocalUser(LocalUser u)
        {
            using (var repo = new EFUserRepository())
            {
                var user = repo.ItemsWithImages.FirstOrDefault(usr => usr.UserId == u.UserId) as EFLocalUser;
                user.UserId = u.UserId;
                user.Name = u.Name;
                user.Initials = u.Initials;
                user.DisplayName = u.DisplayName;
                user.Description = u.Description;
                user.Office = u.Office;
                user.Phone = u.Phone;
                user.Phone2 = u.Phone2;
                user.Email = u.Email;
                user.WebPage = u.WebPage;
                user.GroupName = u.GroupName;
                user.StatusText = u.StatusText;
                user.ManagerId = u.ManagerId;
                user.OrganizationalUnitId = u.OrganizationalUnitId;
                bool oldImageNotNull = user.AccountImage != null;
                bool newImageNotNull = u.AccountImage != null;
                // The same image cases as in UpdateDatabase, except that a new image here is raw
                // data wrapped in a new EFImage.
                if (oldImageNotNull)
                {
                    if (newImageNotNull)
                    {
                        user.AccountImage.Data = u.AccountImage;
                    }
                    else
                    {
                        var i = repo.UserImages.FirstOrDefault(img => img.ImageId == user.AccountImage.ImageId);
                        repo.context.Images.Remove(i);
                        user.AccountImage = null;
                    }
                }
                else if (!oldImageNotNull && newImageNotNull)
                {
                    user.AccountImage = new EFImage { Data = u.AccountImage };
                }

                // An empty or null password keeps the stored one, so callers can update the
                // profile without resending it.
                if (!string.IsNullOrEmpty(u.Password))
                {
                    user.Password = u.Password;
                }
                user.Group = u.Group;
                user.IsActive = u.IsActive;
                repo.Update(user);

                // The cache entry is replaced with the entity loaded here, so the cache matches
                // what was saved.
                Items[u.UserId] = user;
            }
        }

        /// <summary>
        /// The row is deleted from the database, but the cached user stays in Items and is only
        /// flagged IsDeleted. The indexer throws if the id is not cached.
        /// </summary>
        public void RemoveUser(string userId)
        {
            using (var repo = new EFUserRepository())
            {
                var usr = repo.GetById(userId);
                repo.Remove(usr);
            }
            Items[userId].IsDeleted = true;
        }

        /// <summary>
        /// Writes to the database first, then mirrors the change into the cache. The id must be
        /// present in both.
        /// </summary>
        public void SetGroupForUser(string userId, CommunicatorGroup group)
        {
            using (var repo = new EFUserRepository())
            {
                var usr = repo.GetById(userId);
                usr.Group = group;
                repo.Update(usr);
            }
            Items[userId].Group = group;
        }

        /// <summary>
        /// The same write-then-mirror pattern as SetGroupForUser. The cached object is changed in
        /// place.
        /// </summary>
        public void SetUserActive(string userId, bool state)
        {
            using (var repo = new EFUserRepository())
            {
                var usr = repo.GetById(userId);
                usr.IsActive = state;
                repo.Update(usr);
            }
            Items[userId].IsActive = state;
        }

        /// <summary>
        /// The same write-then-mirror pattern. An id missing from the cache throws after the
        /// database update has already been made.
        /// </summary>
        public void SetUserTextStatus(string userId, string text)
        {
            using (var repo = new EFUserRepository())
            {
                var usr = repo.GetById(userId);
                usr.StatusText = text;
                repo.Update(usr);
            }
            Items[userId].StatusText = text;
        }

        /// <summary>
        /// Checks every cached user against the list. Ids with no cached user are simply left out
        /// of the result.
        /// </summary>
        public List<EFUser> GetUsersByIds(List<string> recipientIds)
        {
            return Items.Values.Where(u => recipientIds.Contains(u.UserId)).ToList();
        }

        /// <summary>
        /// Builds a throwaway acquirer from the parameter type and test-loads from it without
        /// touching Items or the database. The type checks are not exclusive, so a later match
        /// replaces an earlier acquirer.
        /// </summary>
        public AcquirerValidationResult ValidateAcquirer(AcquirerParameters parameters)
        {
            var res = new AcquirerValidationResult { ErrorMsg = "", Result = ValidationResult.Failed };
            DataAcquirer<EFUser> acquirer = null;
            try
            {
                if (parameters is LocalUserAcquirerParameters)
                {
                    acquirer = new LocalUserAcquirer(parameters as LocalUserAcquirerParameters);
                }

                if (parameters is DomainUserAcquirerParameters)
                {
                    acquirer = new DomainUserAcquirer(parameters as DomainUserAcquirerParameters);
                }

                if (parameters is ITMUserAcquirerParameters)
                {
                    acquirer = new ITMUserAcquirer(parameters as ITMUserAcquirerParameters);
                }

                // Success needs at least one user. An unrecognised parameter type, or an empty or
                // null load, leaves the result Failed with an empty ErrorMsg.
                if (acquirer != null)
                {
                    res.FoundUsers = acquirer.LoadData(5000);

                    if (res.FoundUsers?.Any() == true)
                    {
                        res.Result = ValidationResult.Success;
                    }
                }
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, is returned to the caller.
                res.ErrorMsg = e.ToString();
                res.Result = ValidationResult.Failed;
            }

            return res;
        }
    }
}
