/*
 * Entity for one user's signature on an EFStatement: a required Signer linked through
 * Signer_UserId, plus the parent statement. It also holds a status that the constructor sets to
 * Created.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Bravinex.Communicator.Common.SharedModel;

    public class EFStatementSignature
    {
        public EFStatementSignature()
        {
            Status = SignatureStatus.Created;
        }

        [Key]
        public int StatementSignatureId { get; set; }

        public SignatureStatus Status { get; set; }

        /// <summary>
        /// Stays null until a time is assigned.
        /// </summary>
        public DateTime? Recieved { get; set; }

        [Required]
        public virtual EFUser Signer { get; set; }

        [ForeignKey("Signer")]
        public string Signer_UserId { get; set; }

        public virtual EFStatement Parent { get; set; }
    }
}
