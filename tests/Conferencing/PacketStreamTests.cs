using Bravinex.Conferencing.Common.Model;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Bravinex.Tests.Conferencing
{
    public class PacketStreamTests
    {
        [Fact]
        public void EveryPacketTravelsThroughOneStreamAsItsOwnType()
        {
            var frame = new VideoFrame(new byte[] { 1, 2, 3 }, 640, 480, 12.5, true);
            var quality = new SetMaximumReceivingQualityPacket { DefaultMaximumQuality = 1 };
            quality.MaximumQualities.Add(new MaximumReceivingQuality { ParticipantId = "p2", MaxQuality = 2 });
            var sent = new DataPacket[]
            {
                new FrameUploadPacket("a", new[] { frame }, MediaType.Video),
                new FrameDownloadPacket("a", frame),
                new SoundPacket("a", new byte[] { 9, 8 }),
                new ProbePacket(16),
                new ProbeResponsePacket("a", 3.25, Guid.NewGuid()),
                LoginPacket.CreateJoin("a", "room"),
                new RequestMembersPacket(),
                new RoomMembersPacket("room", new List<string> { "a", "b" }),
                new DowngradeVideoParametersPacket("b"),
                new PingPacket(),
                new LogoutPacket(),
                new MediaAvailabilityChangedPacket(MediaType.Audio, true) { AuthorId = "a" },
                quality,
                new MaximumReceivingQuality { ParticipantId = "p1", MaxQuality = 1 },
                new RequestKeyframePacket(),
                new FrameUploadResponsePacket(),
            };
            var named = typeof(DataPacket).GetCustomAttributes<ProtoIncludeAttribute>().Select(a => a.KnownType);
            Assert.Equal(named.OrderBy(t => t.Name), sent.Select(p => p.GetType()).OrderBy(t => t.Name));

            var stream = new MemoryStream();
            foreach (var packet in sent)
                Serializer.SerializeWithLengthPrefix(stream, packet, PrefixStyle.Base128, 1);
            stream.Position = 0;
            var received = sent.Select(_ => Serializer.DeserializeWithLengthPrefix<DataPacket>(stream, PrefixStyle.Base128, 1)).ToArray();

            Assert.Equal(sent.Select(p => p.GetType()), received.Select(p => p.GetType()));
            var upload = (FrameUploadPacket)received[0];
            Assert.Equal(("a", MediaType.Video, true), (upload.AuthorId, upload.Type, upload.IsKeyframePacket));
            var download = ((FrameDownloadPacket)received[1]).Frame;
            Assert.Equal((640, 480, 12.5), (download.Width, download.Height, download.TimeStamp));
            Assert.Equal(new byte[] { 1, 2, 3 }, download.Data);
            Assert.Equal(new byte[] { 9, 8 }, ((SoundPacket)received[2]).Data);
            Assert.Equal(((ProbePacket)sent[3]).SequenceId, ((ProbePacket)received[3]).SequenceId);
            var probeResponse = (ProbeResponsePacket)received[4];
            Assert.Equal(("a", 3.25, ((ProbeResponsePacket)sent[4]).SequenceId), (probeResponse.AuthorId, probeResponse.Time, probeResponse.SequenceId));
            var login = (LoginPacket)received[5];
            Assert.Equal(("a", "room", true), (login.AuthorId, login.ConferenceId, login.Active));
            var members = (RoomMembersPacket)received[7];
            Assert.Equal("room", members.ConferenceId);
            Assert.Equal(new[] { "a", "b" }, members.MemberIds);
            Assert.Equal("b", ((DowngradeVideoParametersPacket)received[8]).DestinationId);
            var media = (MediaAvailabilityChangedPacket)received[11];
            Assert.Equal(("a", MediaType.Audio, true), (media.AuthorId, media.MediaType, media.IsAvailable));
            var qualities = (SetMaximumReceivingQualityPacket)received[12];
            Assert.Equal((1, "p2", 2), (qualities.DefaultMaximumQuality, qualities.MaximumQualities.Single().ParticipantId, qualities.MaximumQualities.Single().MaxQuality));
            var maximum = (MaximumReceivingQuality)received[13];
            Assert.Equal(("p1", 1), (maximum.ParticipantId, maximum.MaxQuality));
        }
    }
}
