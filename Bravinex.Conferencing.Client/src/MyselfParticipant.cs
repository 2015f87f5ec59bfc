/*
 * Wraps this user's message connection. It records traffic in ConnectionStats and sends probe
 * packets through a scheduler, and the answers to those probes feed a throughput estimate into
 * QualityChooser. ConferenceClient reads the chosen quality and CanSendWithoutBlocking to pace
 * video. ServerRequestHandler delivers probe responses to OnProbeReceived.
 */
using Bravinex.Conferencing.Common.Abstract;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using System;
using System.Collections.Generic;

namespace Bravinex.Conferencing.Client
{
    public class MyselfParticipant : IDisposable
    {
        private IMsgDispatcher<DataPacket> dispatcher;
        private Scheduler probingScheduler;
        private ProbePacket probePacket;

        public ThroughputEstimator ThroughputProber { get; private set; }
        public ConnectionStats Statistics { get; private set; }
        public QualityChooser QualityChooser { get; private set; }
        public string Id { get; internal set; }

        public bool IsConnected
        {
            get { return dispatcher.IsConnected; }
        }
        public bool CanSendWithoutBlocking
        {
            get { return dispatcher.CanSendWithoutBlocking; }
        }

        public MyselfParticipant(IMsgDispatcher<DataPacket> dispatcher, string id)
        {
            Id = id;
            this.dispatcher = dispatcher;
            Statistics = new ConnectionStats();
            ThroughputProber = new ThroughputEstimator();

            // These are three adjacent throughput ranges in megabytes, with an effectively
            // unbounded top range. OnProbeReceived updates the chooser on this scale, e.g. 80,000
            // bytes per second gives about 0.08, which falls in the middle range.
            var ranges = new FuzzyRanges();
            ranges.AddRange(new Range(0, 0.05));
            ranges.AddRange(new Range(0.05, 0.12));
            ranges.AddRange(new Range(0.12, 100000000));

            QualityChooser = new QualityChooser(ranges);

            probingScheduler = new Scheduler();
        }

        public DataPacket Receive()
        {
            return Received(dispatcher.Receive());
        }

        public DataPacket TryReceive()
        {
            return Received(dispatcher.TryReceive());
        }

        /// <summary>
        /// A packet that arrived counts as an interaction on the connection.
        /// </summary>
        private DataPacket Received(DataPacket packet)
        {
            Statistics.RegisterDownload(packet == null ? 0 : 1);
            return packet;
        }

        public void Send(DataPacket data)
        {
            // Probing is triggered only from here, so it rides on outgoing traffic and never
            // happens while nothing is sent. The value 5000 is handed to the scheduler along with
            // Probe.
            probingScheduler.RunIfPending(Probe, 5000);
            var bytesSent = dispatcher.Send(data);
            Statistics.RegisterUpload(bytesSent);
        }

        /// <summary>
        /// One packet instance is reused with a new sequence id for each probe and sent twice in a
        /// row; these sends are not counted in the upload statistics.
        /// </summary>
        private void Probe()
        {
            if (probePacket == null)
            {
                probePacket = new ProbePacket();
            }
            probePacket.SequenceId = Guid.NewGuid();
            dispatcher.Send(probePacket);
            dispatcher.Send(probePacket);
        }

        public void Dispose()
        {
            dispatcher.Dispose();
        }

        public void OnProbeReceived(ProbeResponsePacket recPacket)
        {
            var bytesPerSecond = ThroughputProber.EstimateBPS(recPacket.Time);
            Statistics.EstimatedUploadTroughput = ByteSizeLib.ByteSize.FromBytes(bytesPerSecond);
            QualityChooser.Update(Statistics.EstimatedUploadTroughput.MegaBytes);            
        }
    }
}
