using Bravinex.Communicator.Common.DBEntities;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// A user synchronized from the Windows domain.
    /// </summary>
    [DataContract]
    public class DomainUser : User
    {
        public DomainUser()
        {
        }

        public DomainUser(EFUser user, bool includeImage = false, bool includeOu = false) : base(user, includeImage, includeOu)
        {
        }
    }
}
