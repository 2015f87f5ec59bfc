/*
 * Serializable data-contract object for one signature on a statement, holding its id, status,
 * receipt time and signer. It is either created empty with status Created or copied from the
 * stored EF entity. StatusText turns the status into a display label for the UI.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.ComponentModel.DataAnnotations;


namespace Bravinex.Communicator.Common.DTO
{
    [System.Runtime.Serialization.DataContract]
    public class StatementSignature
    {
        public StatementSignature()
        {
            Status = SignatureStatus.Created;
        }

        /// <summary>
        /// The entity must not be null because its members are read directly; the signer is wrapped
        /// in a new User rather than shared with the entity.
        /// </summary>
        public StatementSignature(EFStatementSignature signature)
        {
            StatementSignatureId = signature.StatementSignatureId;
            Status = signature.Status;
            Recieved = signature.Recieved;
            Signer = new User(signature.Signer, false, false);
        }

        [System.Runtime.Serialization.DataMember]
        [Display(Name = "Id")]
        public int StatementSignatureId { get; set; }

        [System.Runtime.Serialization.DataMember]
        [Display(Name = "Status")]
        public SignatureStatus Status { get; set; }
        [System.Runtime.Serialization.DataMember]
        [Display(Name = "Odebrany")]
        [DisplayFormat(NullDisplayText = "—")]
        public DateTime? Recieved { get; set; }

        [System.Runtime.Serialization.DataMember]
        [Display(Name = "Odbiorca")]
        public virtual User Signer { get; set; }

        /// <summary>
        /// This has no DataMember attribute, so data-contract serialization skips it and clients
        /// rebuild it from Status.
        /// </summary>
        [Display(Name = "Status")]
        public string StatusText
        {
            get
            {
                switch (this.Status)
                {
                    case SignatureStatus.Created: return "Niedostarczony";
                    case SignatureStatus.Recieved: return "Dostarczony";
                    case SignatureStatus.Signed: return "Zaakceptowany";
                    // This covers any status value other than the three listed, such as an
                    // undefined number cast to the enum.
                    default: return "Nieznany";
                }
            }
        }

    }
}
