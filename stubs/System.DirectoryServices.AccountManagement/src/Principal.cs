// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): a user or group of
// the XML directory file, or an example principal for a search.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// A user or group. A principal made with a constructor is an example for
    /// <see cref="PrincipalSearcher"/> (the properties set on it are the conditions); one returned
    /// by a search, FindByIdentity or GetGroups carries the values of a directory file entry.
    /// </summary>
    public abstract class Principal : IDisposable
    {
        internal Principal(PrincipalContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>The context the principal belongs to.</summary>
        public PrincipalContext Context { get; }

        /// <summary>The name (cn) of the entry.</summary>
        public string Name { get; set; }

        /// <summary>The display name.</summary>
        public string DisplayName { get; set; }

        /// <summary>The description.</summary>
        public string Description { get; set; }

        /// <summary>The account name (sAMAccountName).</summary>
        public string SamAccountName { get; set; }

        /// <summary>The distinguished name; null for an example principal.</summary>
        public string DistinguishedName
        {
            get { return Entry?.DistinguishedName; }
        }

        /// <summary>The objectGuid; null for an example principal.</summary>
        public Guid? Guid
        {
            get { return Entry?.Guid; }
        }

        internal StandInEntry Entry { get; private set; }

        /// <summary>
        /// The groups of the file whose names the user lists in memberOf, whatever the context's
        /// container; empty for a group or an example principal.
        /// </summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            IEnumerable<StandInEntry> groups = Entry?.Groups ?? Enumerable.Empty<StandInEntry>();
            return new PrincipalSearchResult<Principal>(
                groups.Select(g => Create(typeof(GroupPrincipal), Context, g)));
        }

        /// <summary>
        /// Always null: the stand-in has no System.DirectoryServices.DirectoryEntry behind its
        /// principals (Mono's would need an LDAP server).
        /// </summary>
        public object GetUnderlyingObject()
        {
            return null;
        }

        /// <summary>Nothing to release.</summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The values of a directory attribute of this entry; empty when it has none. Answered
        /// (names ignore case): "thumbnailPhoto" (one byte[]), "manager" (the manager's
        /// distinguished name), "title" (a string) and "memberOf" (the groups' distinguished
        /// names). Any other attribute, and any attribute of an example principal, is empty.
        /// </summary>
        protected object[] ExtensionGet(string attribute)
        {
            StandInEntry entry = Entry;
            if (entry == null || attribute == null)
            {
                return new object[0];
            }

            switch (attribute.ToLowerInvariant())
            {
                case "thumbnailphoto":
                    return entry.ThumbnailPhoto != null ? new object[] { entry.ThumbnailPhoto.Clone() } : new object[0];
                case "manager":
                    return entry.Manager != null ? new object[] { entry.Manager.DistinguishedName } : new object[0];
                case "title":
                    return entry.Title != null ? new object[] { entry.Title } : new object[0];
                case "memberof":
                    return entry.Groups.Select(g => (object)g.DistinguishedName).ToArray();
                default:
                    return new object[0];
            }
        }

        /// <summary>Copies the entry's values into the principal's properties.</summary>
        internal virtual void Load(StandInEntry entry)
        {
            Entry = entry;
            Name = entry.Name;
            DisplayName = entry.DisplayName;
            Description = entry.Description;
            SamAccountName = entry.SamAccountName;
        }

        /// <summary>
        /// True when the entry is of this principal's kind and meets every condition set on it.
        /// </summary>
        internal virtual bool Matches(StandInEntry entry)
        {
            return Like(entry.Name, Name)
                && Like(entry.DisplayName, DisplayName)
                && Like(entry.Description, Description)
                && Like(entry.SamAccountName, SamAccountName);
        }

        /// <summary>
        /// A condition on one value: null is no condition, "*" asks for a non-empty value, '*'
        /// stands for any run of characters, and the comparison ignores case.
        /// </summary>
        internal static bool Like(string value, string pattern)
        {
            if (pattern == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            string regex = "^" + string.Join(".*", pattern.Split('*').Select(Regex.Escape)) + "$";
            return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Makes a principal of the given type for an entry, through the type's
        /// (PrincipalContext) constructor.
        /// </summary>
        internal static Principal Create(Type type, PrincipalContext context, StandInEntry entry)
        {
            ConstructorInfo constructor = type.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null,
                new[] { typeof(PrincipalContext) },
                null);
            if (constructor == null)
            {
                throw new InvalidOperationException(type.FullName + " has no constructor that takes a PrincipalContext.");
            }

            var principal = (Principal)constructor.Invoke(new object[] { context });
            principal.Load(entry);
            return principal;
        }
    }
}
