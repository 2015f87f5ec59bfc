/*
 * Routes each incoming packet type to the conference or to the local participant. Frames, sound
 * and media changes reach the matching RemoteParticipant, membership packets add or remove
 * participants, and probe and downgrade packets adjust this client's throughput and quality state.
 * ConferenceClient's receive loop calls Handle for each packet it reads. Several handlers create a
 * participant on the fly when the author id is unknown, which raises ParticipantAdded.
 */
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using System.Linq;

namespace Bravinex.Conferencing.Client
{
    public class ServerRequestHandler : MessageHandler<DataPacket>
    {
        private MyselfParticipant client;
        private Conference conference;

        public ServerRequestHandler(MyselfParticipant client, Conference conference)
        {
            this.client = client;
            this.conference = conference;
            AddHandler<FrameDownloadPacket>(Received_Frame);
            AddHandler<SoundPacket>(Received_Sound);
            AddHandler<ProbeResponsePacket>(Received_ProbeResult);
            AddHandler<ProbePacket>(Received_Probe);
            AddHandler<LoginPacket>(Received_MembershipChanged);
            AddHandler<RoomMembersPacket>(Received_Members);
            AddHandler<DowngradeVideoParametersPacket>(Received_SendingToSlow);
            AddHandler<MediaAvailabilityChangedPacket>(Received_AvailableMediaChanged);
            AddHandler<RequestKeyframePacket>(Received_KeyframeRequest);
        }

        private void Received_AvailableMediaChanged(MediaAvailabilityChangedPacket packet)
        {
            var p = conference.AddOrGetParticipant(packet.AuthorId);
            var type = packet.MediaType;
            var av = packet.IsAvailable;
            conference.OnParticipantMediaChanged(new MediaChangedEventArgs(p, type, av));
        }

        /// <summary>
        /// The packet's contents are not read; any downgrade request lowers this client's own
        /// sending quality through the chooser.
        /// </summary>
        private void Received_SendingToSlow(DowngradeVideoParametersPacket packet)
        {
            client.QualityChooser.DowngradeQuality();
        }

        /// <summary>
        /// This client's own id is skipped, and a failure on one member does not stop the rest.
        /// </summary>
        private void Received_Members(RoomMembersPacket packet)
        {
            if (packet.MemberIds == null) return;

            foreach (var m in packet.MemberIds?.Where(m => m != client.Id))
            {
                try
                {
                    conference.AddOrGetParticipant(m);
                }
                catch { }
            }
        }

        /// <summary>
        /// Login packets carrying this client's own id are ignored. An Active packet adds the
        /// author; otherwise the author is removed and disposed.
        /// </summary>
        private void Received_MembershipChanged(LoginPacket packet)
        {
            if (packet.AuthorId == client.Id) return;

            if (packet.Active)
            {
                conference.AddOrGetParticipant(packet.AuthorId);
            }
            else
            {
                conference.RemoveParticipant(packet.AuthorId);
            }
        }

        /// <summary>
        /// A reply goes out only when the estimator returns an elapsed value for the probe's
        /// sequence id, and the reply carries that value back with the same id.
        /// </summary>
        private void Received_Probe(ProbePacket packet)
        {
            if (client.ThroughputProber.TryGetElapsed(out double elapsed, packet.SequenceId))
            {
                client.Send(new ProbeResponsePacket(client.Id, elapsed, packet.SequenceId));
            }
        }

        private void Received_ProbeResult(ProbeResponsePacket packet)
        {
            client.OnProbeReceived(packet);
        }

        private void Received_Sound(SoundPacket packet)
        {
            conference.AddOrGetParticipant(packet.AuthorId).AddSound(packet);
        }

        private void Received_Frame(FrameDownloadPacket packet)
        {
            conference.AddOrGetParticipant(packet.AuthorId).AddFrame(packet);
        }

        private void Received_KeyframeRequest(RequestKeyframePacket packet)
        {
            conference.OnForcedKeyframe();
        }
    }
}
