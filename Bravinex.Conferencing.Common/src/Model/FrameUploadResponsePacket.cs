using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// Acknowledges an uploaded frame packet; it carries no content.
    /// </summary>
    [ProtoContract]
    public class FrameUploadResponsePacket : DataPacket
    {
        public FrameUploadResponsePacket() { }
    }
}
