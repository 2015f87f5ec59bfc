using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// A participant turned a kind of media on or off; the server sets AuthorId before it forwards
    /// the packet to the other members.
    /// </summary>
    [ProtoContract]
    public class MediaAvailabilityChangedPacket : DataPacket
    {
        public MediaAvailabilityChangedPacket() { }

        public MediaAvailabilityChangedPacket(MediaType mediaType, bool isAvailable)
        {
            MediaType = mediaType;
            IsAvailable = isAvailable;
        }

        [ProtoMember(1)]
        public string AuthorId { get; set; }

        [ProtoMember(2)]
        public MediaType MediaType { get; set; }

        [ProtoMember(3)]
        public bool IsAvailable { get; set; }
    }
}
