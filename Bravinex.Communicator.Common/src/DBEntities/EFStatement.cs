/*
 * Entity for a statement with required, unbounded Content, an optional title, publish and
 * expiration dates, an author, attached images and per-user signatures. The constructor stamps
 * Created in UTC and starts both collections empty, so items can be added right away. PublishDate
 * and Expiration stay null unless set.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class EFStatement
    {
        public EFStatement()
        {
            Signatures = new List<EFStatementSignature>();
            Images = new List<EFImage>();
            Created = DateTime.UtcNow;
        }

        [Key]
        public int StatementId { get; set; }

        [Required]
        [MaxLength]
        public string Content { get; set; }

        public string Title { get; set; }

        public bool IsImportant { get; set; }

        public DateTime? PublishDate { get; set; }

        public DateTime Created { get; set; }

        public DateTime? Expiration { get; set; }

        public virtual EFUser Author { get; set; }

        public List<EFImage> Images { get; set; }

        [ForeignKey("Author")]
        public string Author_UserId { get; set; }

        public virtual ICollection<EFStatementSignature> Signatures { get; set; }
    }
}
