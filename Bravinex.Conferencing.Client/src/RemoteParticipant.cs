/*
 * Holds one remote sender's decoding and playback state. Each video packet is timed, decoded and
 * stored as the latest frame, and each sound packet goes into this participant's own audio device.
 * A frame delay of 200 or more raises SlowdownOccured, which ConferenceClient turns into a
 * downgrade packet.
 */
using Bravinex.Conferencing.Client.Tools.Audio;
using Bravinex.Conferencing.Common;
using Bravinex.Conferencing.Common.Abstract;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using System;
using VP8Codec;

namespace Bravinex.Conferencing.Client
{
    public class RemoteParticipant : IIdentifiable<string>, IDisposable
    {
        private Decoder decoder;
        private byte[] decoded;
        private AudioDevice audio;

        public TimeStampWatcher StampWatcher { get; private set; }
        public string Id { get; private set; }
        public float CurrentPeak
        {
            get { return audio?.Peak ?? 0; }
        }

        public double Delay { get; set; }

        public VideoFrame CurrentFrame { get; private set; }
        public int CurrentFrameId { get; private set; }
        public ConcurrentList<RemoteParticipant> Membership { get; set; }

        public event Action<RemoteParticipant /*participant*/> SlowdownOccured;

        public object FrameLock = new object();

        public RemoteParticipant(string id)
        {
            Id = id;
            decoder = new Decoder();
            audio = new AudioDevice(0);
            StampWatcher = new TimeStampWatcher();
        }

        public void AddFrame(FrameDownloadPacket packet)
        {
            // This condition is also true for the first frame, when CurrentFrame is null. A width
            // change resets the timestamp watcher so delay is measured afresh for the new stream,
            // and the same timestamp is then sampled twice.
            if (CurrentFrame?.Width != packet.Frame.Width)
            {
                StampWatcher.Reset();
                Delay = StampWatcher.AddTimestampSample(packet.Frame.TimeStamp);
            }

            Delay = StampWatcher.AddTimestampSample(packet.Frame.TimeStamp);

            if (Delay >= 200)
            {
                DelayOccured(Delay);
            }

            var frame = packet.Frame;

            decoded = decoder.Decode(frame.Data, frame.Width, frame.Height, frame.IsKeyFrame);

            // When the decoder yields nothing, the previous frame and id stay in place.
            if (decoded != null)
            {
                var purged = new VideoFrame(
                   decoded,
                   frame.Width,
                   frame.Height,
                   frame.TimeStamp,
                   frame.IsKeyFrame);

                // Readers take FrameLock to see CurrentFrame and CurrentFrameId as a matching
                // pair. The id grows by one per decoded frame, so a reader can tell whether the
                // frame has changed.
                lock (FrameLock)
                {
                    CurrentFrame = purged;
                    CurrentFrameId++;
                }
            }
        }

        private void DelayOccured(double delay)
        {
            SlowdownOccured?.Invoke(this);
        }

        public void AddSound(SoundPacket packet)
        {
            audio.AddSamples(packet.Data, 0, packet.Data.Length);
        }

        public void Dispose()
        {
            audio?.Dispose();
        }
    }
}
