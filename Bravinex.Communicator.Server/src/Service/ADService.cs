/*
 * Reads groups, organizational units and enabled users from an Active Directory domain and maps
 * them into EF entities. The constructor splits an LDAP-style path into domain and container,
 * which GetContext turns into a PrincipalContext for the group and user searches, while OU
 * enumeration binds directly to the full path. GetUsers links each user to groups by matching the
 * common names in memberOf against a group list the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using Bravinex.Communicator.Common.DBEntities;

namespace Bravinex.Communicator.Server.Service
{
    public class ADService
    {
        private string path;
        private string domain;
        private string container;
        private string userName;
        private string password;

        const string OU_FILTER = "(objectCategory=organizationalUnit)";

        private Regex ouRegex = new Regex(@"^CN=([a-zA-Z\\]+\,\s+[a-zA-Z\\]+)\,.*$");

        public ADService(string path = null)
        {
            this.path = path;
            var pathParts = path.Split(new string[] { "//" }, StringSplitOptions.None);

            if (pathParts.Count() == 2)
            {
                var parts = pathParts[1].Split('/');
                
                this.domain = parts[0];
                if (parts.Count() > 1)
                {
                    this.container = parts[1];
                }
            }
        }

        /// <summary>
        /// Credentials are stored after the path is parsed, and GetContext uses them only when both
        /// are non-blank.
        /// </summary>
        public ADService(string path = null, string userName = null, string password = "")
            : this(path)
        {
            this.userName = userName;
            this.password = password;
        }

        public List<EFUserGroup> GetGroups(string filter = "")
        {
            List<EFUserGroup> result = new List<EFUserGroup>();
            using (PrincipalContext context = this.GetContext())
            using (PrincipalSearcher searcher = new PrincipalSearcher(new GroupPrincipal(context) { Name = "*" }))
            {
                var principals = searcher.FindAll().ToList();
                foreach (var principal in principals)
                {                    
                    var group = new EFUserGroup(principal.Guid.Value, principal.Name);
                    result.Add(group);
                }
            }

            return result;
        }

        public List<EFOrganizationalUnit> GetOrganizationalUnits(string filter = "")
        {
            var result = new List<EFOrganizationalUnit>();

            // Binds with the stored credentials whenever a user name is set, even if the password
            // is blank, unlike GetContext, which needs both.
            using (var root = !string.IsNullOrWhiteSpace(userName)
                ? new DirectoryEntry(path, userName, password){ Username = userName, Password = password }
                : new DirectoryEntry(path))
            using (DirectorySearcher search = new DirectorySearcher(root))
            {
                search.Filter = OU_FILTER;
                search.PropertiesToLoad.Add("name");

                // Any failure during the search or while reading an entry is swallowed, so the
                // list holds whatever units were read before it.
                try
                {
                    foreach (System.DirectoryServices.SearchResult record in search.FindAll())
                    {
                        DirectoryEntry de = record.GetDirectoryEntry();
                        var ou = new EFOrganizationalUnit(de.Guid, de.Properties["name"].Value.ToString(), null);
                        // Only an OU nested inside another OU gets a ParentId; units directly
                        // under the domain keep a null parent.
                        if (de.Parent?.SchemaEntry?.Name == "organizationalUnit")
                        {
                            ou.ParentId = de.Parent.Guid;
                        }

                        result.Add(ou);
                    }
                }
                catch
                {

                }
            }

            return result;
        }

        public List<EFUser> GetUsers(string filter = "", List<EFUserGroup> groups = null)
        {
            var result = new List<EFUser>();
            using (PrincipalContext context = this.GetContext())

            using (PrincipalSearcher searcher = new PrincipalSearcher(new UserPrinicipalExt(context) { Name = "*", DisplayName = "*", Enabled = true }))
            {
                try
                {
                    var principals = searcher.FindAll().ToList();
                    foreach (var p in principals)
                    {
                        var principal = p as UserPrinicipalExt;

                        // Skips results that are not the extended type and checks Enabled again,
                        // so disabled accounts never reach the result even though the search
                        // example already asks for enabled ones.
                        if (principal == null)
                            continue;

                        if (principal.Enabled != true)
                            continue;

                        // A user without a manager gets ManagerId as an empty string, since
                        // ToString on a null Guid? returns empty.
                        var account = new EFDomainUser
                        {
                            UserId = principal.Guid.Value.ToString(),
                            Description = principal.Description,
                            DisplayName = principal.DisplayName,
                            Email = principal.EmailAddress,
                            Name = principal.SamAccountName,
                            Title = principal.Title,
                            ManagerId = principal.ManagerId.ToString(),
                            Phone = principal.VoiceTelephoneNumber
                        };

                        try
                        {
                            // Each memberOf DN is cut down to its first CN value:
                            // "CN=Sales,OU=Groups,DC=x" has start 3 and end 8, giving "Sales". A
                            // parse or lookup failure is swallowed and leaves UserGroups unset.
                            var memberOf = principal.MemberOf
                                ?.Select(s =>
                                {
                                    int start = s.IndexOf("CN=") + "CN=".Length;
                                    int end = s.IndexOf(",");
                                    return s.Substring(start, end - start);
                                }).ToList();

                            if (memberOf != null)
                            {
                                // Names with no match in the groups argument are dropped, and a
                                // null argument gives an empty list.
                                account.UserGroups = this.GetGroupsByName(memberOf, groups);
                            }
                        }
                        catch
                        {

                        }

                        // The OU id is the parent entry's Guid, and reading it binds to the
                        // underlying directory entry for each user.
                        account.OrganizationalUnitId = principal.OrganizationalUnitId;

                        if (principal.ThumbnailPhoto != null)
                        {
                            account.AccountImage = new EFImage() { Data = principal.ThumbnailPhoto };
                        }

                        result.Add(account);
                    }
                }
                catch
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses among four PrincipalContext overloads. Credentials are used only when both user
        /// name and password are non-blank, and the container only when one was parsed from the
        /// path; otherwise the process identity and the whole domain are used.
        /// </summary>
        private PrincipalContext GetContext()
        {
            PrincipalContext result = null;
            if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(password))
            {
                if (string.IsNullOrWhiteSpace(container))
                {
                    result = new PrincipalContext(ContextType.Domain, this.domain);
                }
                else
                {
                    result = new PrincipalContext(ContextType.Domain, this.domain, this.container);
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(container))
                {
                    result = new PrincipalContext(ContextType.Domain, this.domain, userName, password);
                }
                else
                {
                    result = new PrincipalContext(ContextType.Domain, this.domain, this.container, userName, password);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts principals to group entities the same way the public GetGroups does; Guid.Value
        /// requires each principal to have a Guid.
        /// </summary>
        private List<EFUserGroup> GetGroups(List<Principal> principals)
        {
            var result = new List<EFUserGroup>();

            foreach (var principal in principals)
            {
                var group = new EFUserGroup(principal.Guid.Value, principal.Name);
                result.Add(group);

            }

            return result;
        }

        /// <summary>
        /// Looks up each name in the pool by exact, case-sensitive match and builds a new entity
        /// from the first hit's Id; a name listed twice yields two entries.
        /// </summary>
        private List<EFUserGroup> GetGroupsByName(List<string> names, List<EFUserGroup> pool)
        {
            var result = new List<EFUserGroup>();

            foreach (var name in names)
            {
                var id = pool?.FirstOrDefault(g => g.Name == name)?.Id;

                if (id != null)
                {
                    result.Add(new EFUserGroup(id.Value, name));
                }
            }

            return result;
        }
    }
}
