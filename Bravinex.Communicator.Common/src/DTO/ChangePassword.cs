/*
 * Holds an old and a new password as data contract members, with Polish display names for UI
 * labels.
 */
namespace Bravinex.Communicator.Common.DTO
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;

    [DataContract]
    public class ChangePassword
    {
        public ChangePassword()
        { }

        /// <summary>
        /// Chains to the empty parameterless constructor, then stores both passwords as given.
        /// </summary>
        public ChangePassword(string oldPassword, string newPassword) : this()
        {
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }

        [DataMember]
        [Display(Name = "Stare hasło")]
        public string OldPassword { get; set; }

        [DataMember]
        [Display(Name = "Nowe hasło")]
        public string NewPassword { get; set; }

    }
}
