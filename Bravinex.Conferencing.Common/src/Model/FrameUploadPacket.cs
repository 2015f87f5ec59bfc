/*
 * Carries a batch of frames from one author, typed as Video unless stated; the empty constructor
 * serves deserialization.
 */
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    [ProtoContract]
    public class FrameUploadPacket : DataPacket
    {
        public FrameUploadPacket()
        {
        }

        public FrameUploadPacket(string authorId, VideoFrame[] frames, MediaType packetType = MediaType.Video)
        {
            AuthorId = authorId;
            Frames = frames;
            Type = packetType;
        }

        /// <summary>
        /// Reads only the first frame, so Frames must be non-null and non-empty, otherwise this
        /// throws.
        /// </summary>
        public bool IsKeyframePacket => Frames[0].IsKeyFrame;

        [ProtoMember(1)]
        public MediaType Type { get; set; }

        [ProtoMember(2)]
        public string AuthorId { get; set; }

        [ProtoMember(3)]
        public VideoFrame[] Frames { get; set; }

    }
}
