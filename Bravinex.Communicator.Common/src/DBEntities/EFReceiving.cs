/*
 * Per-reader counters for one conversation. EFConversation creates one of these for each
 * participant, keyed by the required Reader_UserId, holding counts of read and received messages.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [DataContract]
    public class EFReceiving
    {
        [Key]
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int? EFConversation_ConversationId { get; set; }

        [DataMember]
        [Required]
        public string Reader_UserId { get; set; }
        [ForeignKey("Reader_UserId")]
        public virtual EFUser Reader { get; set; }

        [DataMember]
        public int ReadedMessages { get; set; }

        [DataMember]
        public int ReceivedMessages { get; set; }
    }
}
