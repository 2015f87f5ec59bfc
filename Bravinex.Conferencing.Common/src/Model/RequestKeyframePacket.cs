using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// Asks a sender to encode its next frame as a keyframe.
    /// </summary>
    [ProtoContract]
    public class RequestKeyframePacket : DataPacket
    {
        public RequestKeyframePacket() { }
    }
}
