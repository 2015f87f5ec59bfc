// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): a context is the
// XML directory file named by appSettings key DirectoryStandIn, seen from an optional container.
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// The directory that principals are searched in: the stand-in's XML directory file (see
    /// StandInDirectory for its format), read when the context is created. The domain name and
    /// the credentials are accepted but not checked. A container such as
    /// "OU=Users,DC=firma,DC=local" limits searches and FindByIdentity to the entries under it.
    /// </summary>
    public class PrincipalContext : IDisposable
    {
        private readonly string container;

        /// <summary>A context on the whole directory.</summary>
        public PrincipalContext(ContextType contextType, string name)
            : this(contextType, name, null, null, null)
        {
        }

        /// <summary>A context on the entries under the given container.</summary>
        public PrincipalContext(ContextType contextType, string name, string container)
            : this(contextType, name, container, null, null)
        {
        }

        /// <summary>A context on the whole directory, connected as the given user.</summary>
        public PrincipalContext(ContextType contextType, string name, string userName, string password)
            : this(contextType, name, null, userName, password)
        {
        }

        /// <summary>A context on the entries under the given container, connected as the given user.</summary>
        public PrincipalContext(ContextType contextType, string name, string container, string userName, string password)
        {
            this.container = string.IsNullOrWhiteSpace(container) ? null : container;
            Directory = StandInDirectory.LoadConfigured();
        }

        internal StandInDirectory Directory { get; }

        /// <summary>
        /// True when the user exists in the directory (by sAMAccountName, also written
        /// "DOMAIN\name" or "name@domain"), is enabled, has a password in the file and the
        /// password is the one given (case-sensitive). A blank password is always refused. The
        /// whole directory is searched, whatever the context's container.
        /// </summary>
        public bool ValidateCredentials(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            string sam = StandInDirectory.AccountName(userName);
            StandInEntry user = Directory.Entries.FirstOrDefault(e => e.IsUser
                && string.Equals(e.SamAccountName, sam, StringComparison.OrdinalIgnoreCase));
            return user != null
                && user.Enabled
                && user.Password != null
                && string.Equals(user.Password, password, StringComparison.Ordinal);
        }

        /// <summary>Nothing to release: the directory was read in full.</summary>
        public void Dispose()
        {
        }

        internal IEnumerable<StandInEntry> EntriesInContainer()
        {
            return container == null
                ? Directory.Entries
                : Directory.Entries.Where(e => StandInDirectory.IsUnder(e.DistinguishedName, container));
        }
    }
}
