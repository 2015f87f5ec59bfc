using ProtoBuf;
using System.Collections.Generic;

namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// The highest quality a client wants to receive from each participant; participants not in
    /// MaximumQualities get DefaultMaximumQuality.
    /// </summary>
    [ProtoContract]
    public class SetMaximumReceivingQualityPacket : DataPacket
    {
        public SetMaximumReceivingQualityPacket() { }

        [ProtoMember(1)]
        public int DefaultMaximumQuality { get; set; }

        [ProtoMember(2)]
        public List<MaximumReceivingQuality> MaximumQualities { get; set; } = new List<MaximumReceivingQuality>();
    }
}
