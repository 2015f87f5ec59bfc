/*
 * Join entity linking a user to a conversation. It is keyed by the pair ConversationRefId and
 * UserRefId, so a user appears at most once per conversation, and IsActive is not serialized.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [DataContract]
    [KnownType(typeof(EFUser))]
    public class EFUserConversation
    {
        [Key]
        [Column(Order = 0)]
        [DataMember]
        public int ConversationRefId { get; set; }
        [Key]
        [Column(Order = 1)]
        [DataMember]
        public string UserRefId { get; set; }
        [DataMember]
        public EFUser User { get; set; }
        public bool IsActive { get; set; }
    }
}
