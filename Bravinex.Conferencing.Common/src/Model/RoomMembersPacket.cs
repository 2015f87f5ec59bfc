using ProtoBuf;
using System.Collections.Generic;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// The members of a conference room, sent to a client after it logs in or asks for them.
    /// </summary>
    [ProtoContract]
    public class RoomMembersPacket : DataPacket
    {
        public RoomMembersPacket() { }

        public RoomMembersPacket(string conferenceId, List<string> memberIds)
        {
            ConferenceId = conferenceId;
            MemberIds = memberIds;
        }

        [ProtoMember(1)]
        public string ConferenceId { get; set; }

        /// <summary>
        /// Null when the list was empty on the wire.
        /// </summary>
        [ProtoMember(2)]
        public List<string> MemberIds { get; set; }
    }
}
