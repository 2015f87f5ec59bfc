using Bravinex.Communicator.Common.DBEntities;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// A user kept by the messenger itself. Password carries a new password from the client; the
    /// stored one is never copied out of the entity.
    /// </summary>
    [DataContract]
    public class LocalUser : User
    {
        public LocalUser()
        {
        }

        public LocalUser(EFUser user, bool includeImage = false, bool includeOu = false) : base(user, includeImage, includeOu)
        {
        }

        [DataMember]
        [Display(Name = "Hasło")]
        [DataType(System.ComponentModel.DataAnnotations.DataType.Password)]
        public string Password { get; set; }
    }
}
