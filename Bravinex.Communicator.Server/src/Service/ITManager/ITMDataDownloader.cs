/*
 * Reads domain controllers, groups, organizational units and users from an ITMContext database,
 * turns them into EF transfer objects, and reads and writes user passwords. Each listing method
 * filters rows by resource type and optionally by domain controller, loads them with ToList, then
 * yields converted items lazily, so no query runs until the caller enumerates. Identifiers come
 * from a row's Guid text when it parses, and otherwise from ToGuid built from the integer id.
 * GetUsers calls GetHelpdeskOperatorsIds first, so both use the same id rule and operator ids
 * match user ids. The instance owns its context and releases it in Dispose.
 */
using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using static Bravinex.Communicator.Server.Tools;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    public class ITMDataDownloader : IDisposable
    {
        /// <summary>
        /// Created in the constructor and disposed in Dispose; every query and update in this class
        /// goes through it.
        /// </summary>
        private ITMContext context;

        public ITMDataDownloader(string connectionString)
        {
            this.context = new ITMContext(connectionString);
        }

        public void Dispose()
        {
            this.context.Dispose();
        }
        public List<DomainController> GetDomainControllers()
        {
            return this.context.DomainControllers.ToList();
        }

        /// <summary>
        /// The two filters stack: passing withoutController together with a controller id applies
        /// both conditions to the same query.
        /// </summary>
        public IEnumerable<EFUserGroup> GetGroups(bool withoutController = false, int? domainControllerId = null)
        {
            var groups = this.context.Resources.Where(r => r.TypeId == (int) ResourceType.GROUP);
            if (withoutController)
            {
                groups = groups.Where(g => g.DomainControllerId == null);
            }

            if (domainControllerId != null)
            {
                groups = groups.Where(g => g.DomainControllerId == domainControllerId);
            }

            // Rows are loaded before the loop; a group with a blank name is skipped rather than
            // yielded.
            foreach (var group in groups.ToList())
            {
                var id = this.ToGuid(group.Id).Value;
                if (!string.IsNullOrWhiteSpace(group.Name))
                {
                    yield return new EFUserGroup(id, group.Name);
                }
            }
        }

        /// <summary>
        /// The ids GetUsers gives the users who are helpdesk operators.
        /// </summary>
        public IEnumerable<Guid> GetHelpdeskOperatorsIds()
        {
            var operators = from o in this.context.HelpdeskOperators
                            join r in this.context.Resources on o.UserId equals r.Id
                            select r;
            foreach (var user in operators.ToList())
            {
                Guid parsed;
                // Prefers the stored Guid text and falls back to the integer id, the same rule
                // GetUsers applies, so operatorIds.Contains can match those user ids.
                yield return !string.IsNullOrWhiteSpace(user.Guid) && Guid.TryParse(user.Guid, out parsed) ? parsed : ToGuid(user.Id).Value;
            }
        }

        public IEnumerable<EFOrganizationalUnit> GetOrganizationalUnits(bool withoutController = false, int? domainControllerId = null)
        {
            List<ITMOU> ous;
            // Unlike GetGroups, withoutController takes precedence here, and domainControllerId is
            // ignored when it is set. OUs whose Hide flag is 'T' are always excluded.
            if (withoutController)
            {
                ous = context.OUs.Where(g => (g.Hide == null || g.Hide != 'T') && g.DomainControllerId == null).ToList();
            }
            else if (domainControllerId != null)
            {
                ous = context.OUs.Where(g => (g.Hide == null || g.Hide != 'T') && g.DomainControllerId == domainControllerId).ToList();
            }
            else
            {
                ous = context.OUs.Where(g => g.Hide == null || g.Hide != 'T').ToList();
            }

            foreach (var ou in ous)
            {
                // ORG UNIT ID
                Guid? ouGuid = null;
                Guid? ouId = null;
                Guid parsed;
                if (!string.IsNullOrWhiteSpace(ou.Guid) && Guid.TryParse(ou.Guid, out parsed))
                {
                    ouGuid = parsed;
                }

                if (ouGuid == null)
                {
                    ouGuid = ToGuid(ou.Id).Value;
                }

                // ORG UNIT PARENT ID
                if (ou.ParentId != null)
                {
                    // The parent is searched only within the filtered list. A parent that is
                    // hidden or under another controller is not found, so ouId stays null and the
                    // OU is emitted without a parent.
                    var parentOU = ous.FirstOrDefault(o => o.Id == ou.ParentId);
                    if (parentOU != null)
                    {
                        Guid ouParsed;
                        if (!string.IsNullOrWhiteSpace(parentOU.Guid) && Guid.TryParse(parentOU.Guid, out ouParsed))
                        {
                            ouId = ouParsed;
                        }

                        if (ouId == null)
                        {
                            ouId = ToGuid(parentOU.Id).Value;
                        }
                    }
                }

                //NAME
                if (!string.IsNullOrWhiteSpace(ou.Name) && ouGuid != null)
                {
                    yield return new EFOrganizationalUnit(ouGuid.Value, ou.Name, ouId);
                }
            }
        }

        public List<ITMResource> GetUsersWithEmptyPassword()
        {
            // Counts a password as empty when it is null or an empty string; deleted and disabled
            // users are left out.
            return this.context.Resources.Where(u => u.TypeId == (int) ResourceType.USER && !u.Deleted && !u.Disabled && (u.Password == null || u.Password == "")).ToList();
        }

        public bool ChangePassword(string userName, string newPass, string oldPass)
        {
            // The entity lookup only decides whether an active user with this login exists; the
            // stored value is changed by the SQL command below.
            var user = this.context.Resources.FirstOrDefault(u => u.TypeId == (int) ResourceType.USER && u.UserLogin == userName && !u.Deleted && !u.Disabled);

            if (user != null)
            {
                user.Password = newPass;
                // The WHERE clause requires the stored password to equal oldPass, so a wrong old
                // password updates no row and the method returns false. The placeholders are
                // filled from the arguments that follow.
                return this.context.ExecuteCommand("UPDATE ast.Resource SET UserPassword = {0} WHERE UserLogin = {1} AND ResourceType_id = 1 AND UserPassword = {2}",
                    newPass, userName, oldPass) > 0;
            }
            return false;
        }

        public bool ChangePassword(int userId, string newPass)
        {
            try
            {
                // No row count is checked, so this returns true even when no resource has userId;
                // only an exception yields false, after it is logged.
                this.context.ExecuteQuery<object>("UPDATE ast.Resource SET UserPassword = {0} WHERE Resource_id = {1} AND ResourceType_id = 1",
                    newPass, userId);

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogMessage("[Password generation] Error changing password: " + ex.ToString());
            }

            return false;
        }


        public IEnumerable<EFUser> GetUsers(bool withoutController = false, int? domainControllerId = null)
        {
            // get all non deleted users
            var users = this.context.Resources.Where(u => u.TypeId == (int) ResourceType.USER && !u.Deleted && !u.Disabled);
            // Relations, visible OUs and operator ids are loaded once here, so the per-user loop
            // checks them in memory.
            var userRelations = this.context.Relations.Where(r => r.RelationType == (int) ResourceRelationType.LIFESPAN).ToList();
            var visibleOus = this.context.OUs.Where(g => g.Hide == null || g.Hide != 'T').ToList();
            var operatorIds = this.GetHelpdeskOperatorsIds().ToList();

            if (withoutController)
            {
                users = users.Where(g => g.DomainControllerId == null);
            }

            if (domainControllerId != null)
            {
                users = users.Where(g => g.DomainControllerId == domainControllerId);
            }
            // OU ID
            foreach (var itmUser in users.ToList())
            {
                // USER
                Guid? userId = null;
                Guid? ouId = null;
                // Only a visible OU is used; a user in a hidden OU gets a null
                // OrganizationalUnitId.
                var ou = visibleOus.FirstOrDefault(o => o.Id == itmUser.OuId);
                if (ou != null)
                {
                    Guid ouGuid;
                    if (!string.IsNullOrWhiteSpace(ou.Guid) && Guid.TryParse(ou.Guid, out ouGuid))
                    {
                        ouId = ouGuid;
                    }

                    if (ouId == null)
                    {
                        // itmUser.OuId is the same value as ou.Id here, so this is the integer
                        // fallback for the OU's own id.
                        ouId = ToGuid(itmUser.OuId);
                    }
                }

                Guid parsedUserId;
                if (!string.IsNullOrWhiteSpace(itmUser.Guid) && Guid.TryParse(itmUser.Guid, out parsedUserId))
                {
                    userId = parsedUserId;
                }

                if (userId == null)
                {
                    userId = ToGuid(itmUser.Id).Value;
                }

                // Users without a display name or a login are skipped.
                if (string.IsNullOrWhiteSpace(itmUser.Name) || string.IsNullOrWhiteSpace(itmUser.UserLogin))
                {
                    continue;
                }

                // Name takes the login and DisplayName takes the resource's Name field.
                var efUser = new EFITMUser
                {
                    UserId = userId.ToString(),
                    OrganizationalUnitId = ouId,
                    Name = itmUser.UserLogin,
                    DisplayName = itmUser.Name,
                    Email = itmUser.UserEmail,
                    Title = itmUser.Title,
                    Phone = itmUser.UserPhone,
                    Phone2 = itmUser.UserMobilePhone,
                    Office = itmUser.Office,
                    HasHelpeskRights = operatorIds.Contains(userId.Value)
                };


                // The first LIFESPAN relation whose Resource1 is this user supplies the manager in
                // Resource2.
                var parentRelation = userRelations.FirstOrDefault(r => r.Resource1 == itmUser.Id);
                if (parentRelation != null)
                {
                    Guid? parentUserId = null;
                    // users is still a query, so this runs against the database once per user. It
                    // only finds managers who are active and pass the same controller filter; any
                    // other manager leaves ManagerId null.
                    var parentUser = users.FirstOrDefault(r => r.Id == parentRelation.Resource2);
                    if (parentUser != null)
                    {
                        Guid parentGuid;
                        // Whitespace-only text fails TryParse and falls through to the integer
                        // fallback.
                        if (parentUser.Guid != null && Guid.TryParse(parentUser.Guid, out parentGuid))
                        {
                            parentUserId = parentGuid;
                        }

                        if (parentUserId == null)
                        {
                            parentUserId = ToGuid(parentUser.Id).Value;
                        }
                    }
                    efUser.ManagerId = parentUserId?.ToString();
                }
                if (itmUser.AccountImage != null)
                {   
                    efUser.AccountImage = new EFImage(itmUser.AccountImage);
                }

                yield return efUser;
            }
        }


        /// <summary>
        /// For example, id 5 fills the first four bytes with the int's bytes in machine order and
        /// leaves the other twelve bytes zero. On a little-endian machine this gives
        /// 00000005-0000-0000-0000-000000000000. A null id gives null.
        /// </summary>
        private Guid? ToGuid(int? value)
        {
            if (value == null)
            {
                return null;
            }

            var bytes = new byte[16];
            BitConverter.GetBytes(value.Value).CopyTo(bytes, 0);
            return new Guid(bytes);
        }

        public bool HasUserWithPassword(string username, string hashedPassword)
        {
            // There is no resource-type check, so any active resource with this login and stored
            // value matches. The value passed in is compared as it is, without any hashing here.
            var user = this.context.Resources.FirstOrDefault(r => !r.Disabled && !r.Deleted && r.UserLogin == username && r.Password == hashedPassword);
            if (user != null)
            {
                return true;
            }
            return false;
        }

        public ITMResource GetUserByName(string userName)
        {
            // Returns null when no active, non-deleted user has this login.
            return this.context.Resources.FirstOrDefault(u => u.TypeId == (int) ResourceType.USER && u.UserLogin == userName && !u.Deleted && !u.Disabled);
        }
    }
}
