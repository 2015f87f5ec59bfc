using Bravinex.Communicator.Common.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// Tells a conversation which users were invited; the ids are read from the entity's Text.
    /// </summary>
    [DataContract]
    public class InvitationMessage : Message
    {
        public InvitationMessage()
        {
        }

        public InvitationMessage(EFInvitationMessage message) : base(message)
        {
            InvitedUsersIds = message.Text?.Split(';').ToList() ?? new List<string>();
        }

        [DataMember]
        public List<string> InvitedUsersIds { get; set; }
    }
}
