using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// Tells the server that the client leaves its room and disconnects.
    /// </summary>
    [ProtoContract]
    public class LogoutPacket : DataPacket
    {
        public LogoutPacket() { }
    }
}
