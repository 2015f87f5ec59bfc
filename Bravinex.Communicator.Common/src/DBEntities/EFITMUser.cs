/*
 * EFUser subtype carrying a helpdesk-rights flag that IsEqual also compares.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    public class EFITMUser : EFUser
    {
        public bool HasHelpeskRights { get; set; }

        /// <summary>
        /// Returns false early only when b is an EFITMUser with a different flag; otherwise the
        /// base comparison decides.
        /// </summary>
        public override bool IsEqual(EFUser b)
        {
            var itmUser = b as EFITMUser;
            if (itmUser != null && itmUser.HasHelpeskRights != HasHelpeskRights)
            {
                return false;
            }
            return base.IsEqual(b);
        }
    }
}
