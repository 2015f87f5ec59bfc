using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// Asks the server for the ids of the other members of the caller's room.
    /// </summary>
    [ProtoContract]
    public class RequestMembersPacket : DataPacket
    {
        public RequestMembersPacket() { }
    }
}
