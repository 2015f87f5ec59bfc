/*
 * Holds one frame's bytes with its size, timestamp and keyframe flag, serialized under member tags
 * 1 to 5; the parameterless constructor lets protobuf-net build it, and a frame is a non-keyframe
 * unless stated.
 */
using Bravinex.Conferencing.Common.Model;
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    [ProtoContract]
    public class VideoFrame
    {
        public VideoFrame(){}

        public VideoFrame(byte[] data, int width, int height, double stamp, bool keyFrame = false)
        {
            Data = data;
            Width = width;
            Height = height;
            TimeStamp = stamp;
            IsKeyFrame = keyFrame;
        }

        [ProtoMember(1)]
        public double TimeStamp { get; set; }

        [ProtoMember(2)]
        public bool IsKeyFrame { get; set; }

        [ProtoMember(3)]
        public int Width { get; set; }

        [ProtoMember(4)]
        public int Height { get; set; }

        [ProtoMember(5)]
        public byte[] Data { get; set; }
    }
}
