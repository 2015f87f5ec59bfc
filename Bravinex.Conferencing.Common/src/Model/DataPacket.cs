/*
 * Root of the packet hierarchy: protobuf-net writes the ProtoInclude tag of the concrete subclass,
 * so a peer that deserializes as DataPacket gets back the right packet type. Tags 500 to 515 must
 * stay unique and identical on both ends, or packets decode as the wrong type or fail to decode.
 */
using Bravinex.Conferencing.Common.Tools;
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    [ProtoContract]
    [ProtoInclude(500, typeof(FrameUploadPacket))]
    [ProtoInclude(501, typeof(FrameDownloadPacket))]
    [ProtoInclude(502, typeof(SoundPacket))]
    [ProtoInclude(503, typeof(ProbePacket))]
    [ProtoInclude(504, typeof(ProbeResponsePacket))]
    [ProtoInclude(505, typeof(LoginPacket))]
    [ProtoInclude(506, typeof(RequestMembersPacket))]
    [ProtoInclude(507, typeof(RoomMembersPacket))]
    [ProtoInclude(508, typeof(DowngradeVideoParametersPacket))]
    [ProtoInclude(509, typeof(PingPacket))]
    [ProtoInclude(510, typeof(LogoutPacket))]
    [ProtoInclude(511, typeof(MediaAvailabilityChangedPacket))]
    [ProtoInclude(512, typeof(SetMaximumReceivingQualityPacket))]
    [ProtoInclude(513, typeof(MaximumReceivingQuality))]
    [ProtoInclude(514, typeof(RequestKeyframePacket))]
    [ProtoInclude(515, typeof(FrameUploadResponsePacket))]
    public class DataPacket
    {
    }
}
