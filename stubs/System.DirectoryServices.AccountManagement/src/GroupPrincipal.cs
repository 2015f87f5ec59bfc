// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): a group entry of the
// XML directory file.

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// A group. As a search example it matches group entries only.
    /// </summary>
    public class GroupPrincipal : Principal
    {
        /// <summary>An empty group, for use as a search example.</summary>
        public GroupPrincipal(PrincipalContext context)
            : base(context)
        {
        }

        internal override bool Matches(StandInEntry entry)
        {
            return !entry.IsUser && base.Matches(entry);
        }
    }
}
