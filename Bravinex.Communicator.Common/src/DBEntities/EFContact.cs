/*
 * Entity for one contact entry: the required MyContact user, linked through MyContact_UserId, plus
 * an optional free-text CustomGroup label.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class EFContact
    {
        [Key]
        public int ContactId { get; set; }

        [Required]
        public virtual EFUser MyContact { get; set; }
        [ForeignKey("MyContact")]
        public string MyContact_UserId { get; set; }

        public string CustomGroup { get; set; }
    }
}
