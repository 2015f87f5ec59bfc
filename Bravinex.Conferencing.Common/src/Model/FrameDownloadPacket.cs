/*
 * Carries one video frame to a receiving client, tagged with the id of its author; the empty
 * constructor serves deserialization.
 */
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    [ProtoContract]
    public class FrameDownloadPacket : DataPacket
    {
        public FrameDownloadPacket() { }

        public FrameDownloadPacket(string authorId, VideoFrame frame)
        {
            AuthorId = authorId;
            Frame = frame;
        }

        [ProtoMember(1)]
        public string AuthorId { get; set; }

        [ProtoMember(2)]
        public VideoFrame Frame { get; set; }

    }
}
