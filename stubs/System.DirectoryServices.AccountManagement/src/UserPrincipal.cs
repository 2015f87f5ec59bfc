// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): a user entry of the
// XML directory file.
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// A user. As a search example it matches user entries only; Enabled, GivenName, Surname,
    /// EmailAddress and VoiceTelephoneNumber are further conditions when set.
    /// </summary>
    public class UserPrincipal : Principal
    {
        /// <summary>An empty user, for use as a search example.</summary>
        public UserPrincipal(PrincipalContext context)
            : base(context)
        {
        }

        /// <summary>
        /// A new user with the given account name and state. The stand-in never saves users, so
        /// the password is not kept.
        /// </summary>
        public UserPrincipal(PrincipalContext context, string samAccountName, string password, bool enabled)
            : base(context)
        {
            SamAccountName = samAccountName;
            Enabled = enabled;
        }

        /// <summary>Whether the account is enabled; null when not set on an example.</summary>
        public bool? Enabled { get; set; }

        /// <summary>The given name (givenName).</summary>
        public string GivenName { get; set; }

        /// <summary>The surname (sn).</summary>
        public string Surname { get; set; }

        /// <summary>The e-mail address (mail).</summary>
        public string EmailAddress { get; set; }

        /// <summary>The telephone number (telephoneNumber).</summary>
        public string VoiceTelephoneNumber { get; set; }

        /// <summary>
        /// The user under the context's container whose sAMAccountName (also written
        /// "DOMAIN\name" or "name@domain"), distinguished name or objectGuid is the given value;
        /// null when there is none.
        /// </summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (identityValue == null)
            {
                throw new ArgumentNullException(nameof(identityValue));
            }

            string sam = StandInDirectory.AccountName(identityValue);
            System.Guid guid;
            bool isGuid = System.Guid.TryParse(identityValue, out guid);
            StandInEntry entry = context.EntriesInContainer().FirstOrDefault(e => e.IsUser
                && (string.Equals(e.SamAccountName, sam, StringComparison.OrdinalIgnoreCase)
                    || StandInDirectory.SameDn(e.DistinguishedName, identityValue)
                    || (isGuid && e.Guid == guid)));
            return entry == null ? null : (UserPrincipal)Create(typeof(UserPrincipal), context, entry);
        }

        internal override void Load(StandInEntry entry)
        {
            base.Load(entry);
            Enabled = entry.Enabled;
            GivenName = entry.GivenName;
            Surname = entry.Surname;
            EmailAddress = entry.EmailAddress;
            VoiceTelephoneNumber = entry.VoiceTelephoneNumber;
        }

        internal override bool Matches(StandInEntry entry)
        {
            return entry.IsUser
                && base.Matches(entry)
                && (Enabled == null || Enabled == entry.Enabled)
                && Like(entry.GivenName, GivenName)
                && Like(entry.Surname, Surname)
                && Like(entry.EmailAddress, EmailAddress)
                && Like(entry.VoiceTelephoneNumber, VoiceTelephoneNumber);
        }
    }
}
