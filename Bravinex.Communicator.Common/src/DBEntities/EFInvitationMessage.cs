/*
 * Message subtype that stores the invited participant ids in Text, joined by ';'.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class EFInvitationMessage : EFMessage
    {
        public EFInvitationMessage()
        {
        }

        public EFInvitationMessage(List<string> participantIds)
        {
            Text = string.Join(";", participantIds);
        }

        /// <summary>
        /// Parses every segment as a GUID, so a non-GUID id or an empty Text throws
        /// FormatException.
        /// </summary>
        public List<Guid> GetInvitedUsersIds()
        {
            return Text.Split(';').Select(Guid.Parse).ToList();
        }
    }
}
