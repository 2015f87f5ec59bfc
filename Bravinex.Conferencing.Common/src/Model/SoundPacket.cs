/*
 * Carries raw audio bytes with the id of the participant they came from; the empty constructor
 * serves deserialization.
 */
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    [ProtoContract]
    public class SoundPacket : DataPacket
    {
        public SoundPacket() { }
        public SoundPacket(string authorId, byte[] data)
        {
            AuthorId = authorId;
            Data = data;
        }

        [ProtoMember(1)]
        public string AuthorId { get; set; }

        [ProtoMember(2)]
        public byte[] Data { get; set; }

    }
}
