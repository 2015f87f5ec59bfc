/*
 * Sends each packet from a connected participant to a handler chosen by packet type; the
 * constructor registers all the handlers once. Sound and media-availability packets are passed on
 * to the rest of the caller's conference. Uploaded video goes to each recipient at the quality
 * that recipient is set to receive. The handlers also answer member and probe requests and update
 * per-producer receiving qualities, and logout goes through the shared conference service.
 */
using Bravinex.Conferencing.Common;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using Bravinex.Conferencing.Server.Service;
using Bravinex.Conferencing.Server.Tools;
using System;
using System.Linq;

namespace Bravinex.Conferencing.Server
{
    public class ClientRequestHandler : MessageHandler<Participant, DataPacket>
    {
        /// <summary>
        /// Limit on the caller's TimeStampWatcher delay; above it, the uploader is told to
        /// downgrade its video parameters and the watcher is reset.
        /// </summary>
        const int MaxReceivedFrameDelay = 200;

        ConferenceService service;

        public ClientRequestHandler(ConferenceService service)
        {
            this.service = service;
            AddHandler<FrameUploadPacket>(Received_Frame);
            AddHandler<SoundPacket>(Received_Sound);
            AddHandler<ProbeResponsePacket>(Received_ProbeResult);
            AddHandler<ProbePacket>(Received_Probe);
            AddHandler<LogoutPacket>(Received_Logout);
            AddHandler<RequestMembersPacket>(Received_MembersRequest);
            AddHandler<DowngradeVideoParametersPacket>(Received_DowngradeQualityRequest);
            AddHandler<MediaAvailabilityChangedPacket>(Received_AvailableMedia);
            AddHandler<SetMaximumReceivingQualityPacket>(Received_SetMaximumReceivingQualities);

        }

        private void Received_AvailableMedia(MediaAvailabilityChangedPacket packet)
        {
            packet.AuthorId = caller.Id;
            caller.SendToOtherMembers(packet);

        }

        private void Received_DowngradeQualityRequest(DowngradeVideoParametersPacket packet)
        {
            // DestinationId names the producer whose stream the caller wants at lower quality. Ids
            // that are not in the caller's conference are ignored.
            var sourceParticipant = caller.Membership.GetMember(packet.DestinationId);

            if (sourceParticipant != null)
            {
                caller.GetReceivingQualityFor(sourceParticipant)?.DowngradeQuality();
            }
        }

        private void Received_Frame(FrameUploadPacket packet)
        {
            if (!packet.Frames.Any()) return;

            if (caller.TimeStampWatcher.CurrentDelay > MaxReceivedFrameDelay)
            {
                caller.Send(new DowngradeVideoParametersPacket());
                caller.TimeStampWatcher.Reset();
            }

            packet.AuthorId = caller.Id;
            // An upload carries one frame per quality level, so an upload with three frames sets
            // the highest index to 2.
            caller.MaxSourceQuality = packet.Frames.Length - 1;


            foreach (var recipient in caller.GetOtherMembers())
            {
                if (!recipient.CanSendWithoutBlocking)
                {
                    Console.WriteLine($"Oh noo, {recipient.Id} would block!");
                }

                var recipientReceiving = recipient.GetReceivingQualityFor(caller);
                // The recipient's desired quality is clamped to the levels this uploader offers,
                // so a desired 4 against frames 0..2 becomes 2.
                recipientReceiving.DesiredQuality = recipientReceiving.DesiredQuality.Clamp(0, caller.MaxSourceQuality);

                // A quality switch only takes effect on a keyframe packet. Otherwise the uploader
                // is asked for a keyframe and the recipient keeps its current quality for now.
                if (!recipientReceiving.IsDesiredQuality)
                {
                    if (packet.IsKeyframePacket)
                    {
                        recipientReceiving.CurrentQuality = recipientReceiving.DesiredQuality;
                    }
                    else
                    {
                        caller.SendAsync(new RequestKeyframePacket());
                    }
                }

                // A frame goes out only while the desired quality is at or above the current one.
                // While a lower quality is pending a keyframe, this recipient gets no frame.
                if (recipientReceiving.DesiredQuality >= recipientReceiving.CurrentQuality)
                {
                    var quality = recipientReceiving.CurrentQuality.Clamp(0, caller.MaxSourceQuality);
                    var normalFrame = new FrameDownloadPacket(packet.AuthorId, packet.Frames[quality]);
                    // The send goes through the dispatcher's TrySend and its result is ignored, so
                    // a frame that could not be written is not tried again.
                    recipient.SendIfSpaceInBuffer(normalFrame);
                }

            }

        }

        private void Received_Logout(LogoutPacket packet)
        {
            service.RemoveUser(caller);
        }

        private void Received_MembersRequest(RequestMembersPacket packet)
        {
            if (caller.Membership == null) return;

            var allMembers = caller.GetOtherMembersIds();
            caller.Send(new RoomMembersPacket(caller.Membership.Id, allMembers));
        }

        private void Received_Probe(ProbePacket probe)
        {

            // A response is sent only when the estimator can give an elapsed time for this probe's
            // sequence id.
            if (caller.ThroughputEstimator.TryGetElapsed(out var elapsedMs, probe.SequenceId))
            {
                caller.Send(new ProbeResponsePacket(caller.Id, elapsedMs, probe.SequenceId));
            }
        }

        private void Received_ProbeResult(ProbeResponsePacket probeResult)
        {
            // The time the client reports between the two probe packets drives the upload
            // throughput estimate, and both values are stored in the caller's statistics.
            var bytesPerSecond = caller.ThroughputEstimator.EstimateBPS(probeResult.Time);
            caller.Statistics.EstimatedUploadTroughput = ByteSizeLib.ByteSize.FromBytes(bytesPerSecond);
            caller.Statistics.TimeBetweenProbePacketsMs = probeResult.Time;
        }

        private void Received_SetMaximumReceivingQualities(SetMaximumReceivingQualityPacket qualityInfo)
        {
            if (qualityInfo.MaximumQualities == null) return;

            // Each producer listed in the packet gets its own cap and every other producer gets
            // the default. In both cases the maximum and desired quality are set to the same
            // value.
            foreach (var receivingQuality in caller.ReceivingQualities)
            {
                if (receivingQuality.Producer == null) continue; //for participants who leave a conference room

                var maximumQuality = qualityInfo.MaximumQualities.FirstOrDefault(q => q.ParticipantId == receivingQuality.Producer.Id);
                if (maximumQuality != null)
                {
                    receivingQuality.MaxQuality = maximumQuality.MaxQuality;
                    receivingQuality.DesiredQuality = maximumQuality.MaxQuality;
                }
                else
                {
                    receivingQuality.MaxQuality = qualityInfo.DefaultMaximumQuality;
                    receivingQuality.DesiredQuality = qualityInfo.DefaultMaximumQuality;
                }
            }

            // The default is also stored on the collection itself, not only on the entries that
            // exist now.
            caller.ReceivingQualities.DefaultMaxReceivingQuality = qualityInfo.DefaultMaximumQuality;
        }

        private void Received_Sound(SoundPacket packet)
        {
            packet.AuthorId = caller.Id;
            caller.SendToOtherMembers(packet);

        }
    }
}
