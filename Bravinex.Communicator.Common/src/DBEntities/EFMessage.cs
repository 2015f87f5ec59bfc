/*
 * Base message entity, serialized by data contract; EFDownloadTicket and EFInvitationMessage reuse
 * it by encoding their payload in Text. The conversation link is a nullable id, so a message can
 * exist without a conversation. The constructor stamps the UTC creation time and sets the Created
 * status.
 */
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [DataContract]
    public class EFMessage
    {
        #region Fields
        [DataMember]
        [Key]
        public int MessageId { get; set; }
        [DataMember]
        public int? EFConversation_ConversationId { get; set; }

        [ForeignKey("Author")]
        public string Author_UserId { get; set; }
        [DataMember]
        public virtual EFUser Author { get; set; }

        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]

        public MessageStatus Status { get; set; }
        [DataMember]
        public string Text { get; set; }
        #endregion
        public EFMessage()
        {
            Date = DateTime.UtcNow;
            Status = MessageStatus.Created;
        }
    }
}
