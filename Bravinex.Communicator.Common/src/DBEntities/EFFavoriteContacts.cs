/*
 * Entity for one user's favourite contacts: a required Owner linked through Owner_UserId and a
 * ContactList the constructor starts empty, so entries can be added without a null check.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class EFFavoriteContacts
    {
        public EFFavoriteContacts()
        {
            ContactList = new List<EFContact>();
        }

        [Key]
        public int FavoriteContactsId { get; set; }
        [Required]
        public virtual EFUser Owner { get; set; }
        [ForeignKey("Owner")]
        public string Owner_UserId { get; set; }

        public virtual ICollection<EFContact> ContactList { get; set; }
    }
}
