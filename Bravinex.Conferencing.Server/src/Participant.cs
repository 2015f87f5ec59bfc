/*
 * Represents one connected client on the server. It wraps a message dispatcher, remembers its
 * conference, and keeps per-producer receiving qualities, a throughput estimator and a frame
 * timestamp watcher. Receiving tracks frame timestamps and disconnects a link that keeps returning
 * nothing. Sends are serialized by one lock, and blocking sends first hand a probe of two packets
 * to the probe scheduler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravinex.Conferencing.Common.Abstract;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using Bravinex.Conferencing.Server.Tools;

namespace Bravinex.Conferencing.Server
{
    public class Participant : IMsgSender<DataPacket>, IIdentifiable<string>, IDisposable
    {
        private CancellationTokenSource cancellationSource;
        /// <summary>
        /// Counts null reads in a row; any non-null packet sets it back to zero.
        /// </summary>
        private int consecutiveNullPackagesCount;
        private bool disposed;
        /// <summary>
        /// Frame count of the previous upload, used to notice when the number of quality levels
        /// changes.
        /// </summary>
        private int lastFrameCount;
        private IMsgAsyncDispatcher<DataPacket> msgDispatcher;
        private Scheduler probingScheduler;
        private object sendLock = new object();
        private CancellationToken token;

        public Participant(IMsgAsyncDispatcher<DataPacket> dispatcher, string id)
        {
            Id = id;
            msgDispatcher = dispatcher;
            ThroughputEstimator = new ThroughputEstimator();
            ReceivingQualities = new ClientsQualities();
            TimeStampWatcher = new TimeStampWatcher();
            probingScheduler = new Scheduler();
            cancellationSource = new CancellationTokenSource();
            token = cancellationSource.Token;
        }

        public string Id { get; private set; }
        /// <summary>
        /// A disposed participant reports itself as disconnected even if the dispatcher is still
        /// connected.
        /// </summary>
        public bool IsConnected { get => msgDispatcher.IsConnected && !disposed; }
        public bool CanSendWithoutBlocking => msgDispatcher.CanSendWithoutBlocking;
        public int MaxSourceQuality { get; internal set; }
        public Conference Membership { get; set; }
        public ClientsQualities ReceivingQualities { get; private set; }
        public ConnectionStats Statistics { get; set; }
        public ThroughputEstimator ThroughputEstimator { get; private set; }
        public TimeStampWatcher TimeStampWatcher { get; private set; }

        public void Dispose()
        {
            disposed = true;
            cancellationSource?.Cancel();
            msgDispatcher.Dispose();
        }

        public IEnumerable<Participant> GetOtherMembers()
        {
            // Membership must be set. Other members are everyone in the conference except this
            // exact instance.
            return Membership.Members.Without(this);
        }

        public void SendToOtherMembers(DataPacket packet)
        {
            foreach (var member in GetOtherMembers())
            {
                member.Send(packet);
            }
        }

        public List<string> GetOtherMembersIds()
        {
            return GetOtherMembers()
                .Select(p => p.Id)
                .ToList();
        }

        public DataPacket Receive()
        {
            var data = msgDispatcher.Receive();

            if (data is FrameUploadPacket)
            {
                var frames = data as FrameUploadPacket;
                // A change in frames per upload, for example from three to two, resets the watcher
                // before the new sample is added.
                if (lastFrameCount != frames.Frames?.Length)
                {
                    TimeStampWatcher.Reset();
                }
                lastFrameCount = frames.Frames?.Length ?? 0;

                if (lastFrameCount > 0)
                {
                    // Only the first frame's timestamp is sampled.
                    TimeStampWatcher.AddTimestampSample(frames.Frames[0].TimeStamp);
                }
            }
            else if (data == null)
            {
                consecutiveNullPackagesCount++;

                // The link is dropped only after more than 500 null reads in a row and a
                // LastInteractionElapsed above 10000. The cast requires the dispatcher to be a
                // ProtoClient<DataPacket>.
                if (consecutiveNullPackagesCount > 500 && ((ProtoClient<DataPacket>)msgDispatcher).Stream.Stats.LastInteractionElapsed > 10000)
                {
                    msgDispatcher.Disconnect();
                }
            }

            if (data != null) consecutiveNullPackagesCount = 0;

            return data;
        }

        public int Send(DataPacket data)
        {
            lock (sendLock)
            {
                // Probe is handed to the scheduler with the value 1000 under the same lock, so any
                // probe it sends goes out before this packet.
                probingScheduler.RunIfPending(Probe, 1000);
                return msgDispatcher.Send(data);
            }
        }

        public Task SendAsync(DataPacket data)
        {
            lock (sendLock)
            {
                return msgDispatcher.SendAsync(data, token);
            }
        }

        public int SendIfSpaceInBuffer(DataPacket data)
        {
            lock (sendLock)
            {
                var sentBytes = msgDispatcher.TrySend(data);

                // A probe is only considered after a send that actually wrote bytes.
                if (sentBytes > 0)
                {
                    probingScheduler.RunIfPending(Probe, 1000);
                }

                return sentBytes;
            }
        }

        public void SetMembership(Conference conf)
        {
            Membership = conf;
        }

        public StreamQuality GetReceivingQualityFor(Participant participant)
        {
            return ReceivingQualities.For(participant);
        }

        /// <summary>
        /// Two identical probes are sent back to back. The client's ProbeResponsePacket then
        /// reports the time between them, which ClientRequestHandler stores.
        /// </summary>
        private void Probe()
        {
            var probe = new ProbePacket();

            msgDispatcher.Send(probe);
            msgDispatcher.Send(probe);
        }
    }
}
