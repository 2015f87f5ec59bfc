/*
 * Empty message whose only payload is its type tag, 509.
 */
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    [ProtoContract]
    public class PingPacket : DataPacket
    {
        public PingPacket() { }
    }
}
