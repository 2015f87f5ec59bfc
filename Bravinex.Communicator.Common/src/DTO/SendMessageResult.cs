using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// The id the server gave a sent message and the recipients it could not deliver it to; a null
    /// list means nobody failed.
    /// </summary>
    [DataContract]
    public class SendMessageResult
    {
        public SendMessageResult()
        {
        }

        public SendMessageResult(int id, List<string> failedRecipientIds)
        {
            Id = id;
            FailedRecipientIds = failedRecipientIds;
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public List<string> FailedRecipientIds { get; set; }
    }
}
