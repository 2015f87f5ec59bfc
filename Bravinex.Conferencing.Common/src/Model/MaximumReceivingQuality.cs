using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// The highest quality a client wants to receive from one participant.
    /// </summary>
    [ProtoContract]
    public class MaximumReceivingQuality : DataPacket
    {
        public MaximumReceivingQuality() { }

        [ProtoMember(1)]
        public string ParticipantId { get; set; }

        [ProtoMember(2)]
        public int MaxQuality { get; set; }
    }
}
