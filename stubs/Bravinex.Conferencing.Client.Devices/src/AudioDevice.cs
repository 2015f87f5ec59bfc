// Stand-in for the client's audio device (microphone and speakers, not available here).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Bravinex.Conferencing.Client.Tools.Audio
{
    /// <summary>
    /// Records a generated tone, 16-bit mono at 8 kHz, in chunks of 20 ms while recording, and
    /// plays received samples by measuring their peak.
    /// </summary>
    public class AudioDevice : IDisposable
    {
        private const int ChunkSamples = 160;
        private Timer recorder;
        private int phase;

        public AudioDevice(int deviceNumber)
        {
            DeviceNumber = deviceNumber;
        }

        public int DeviceNumber { get; private set; }

        public event Action<byte[]> DataAvailable;

        /// <summary>
        /// The names of the devices, in the order of their device numbers.
        /// </summary>
        public static IEnumerable<string> GetAvalibleDevices()
        {
            return new[] { "Generated tone" };
        }

        /// <summary>
        /// The loudest sample of the last played chunk, from 0 to 1.
        /// </summary>
        public float Peak { get; private set; }

        public void StartRecording()
        {
            recorder = recorder ?? new Timer(_ => DataAvailable?.Invoke(NextChunk()), null, 0, 20);
        }

        public Task StopRecording()
        {
            recorder?.Dispose();
            recorder = null;
            return Task.CompletedTask;
        }

        public void AddSamples(byte[] buffer, int offset, int count)
        {
            short peak = 0;
            for (int i = offset; i + 1 < offset + count; i += 2)
            {
                peak = Math.Max(peak, Math.Abs((short)(buffer[i] | buffer[i + 1] << 8)));
            }
            Peak = peak / (float)short.MaxValue;
        }

        /// <summary>
        /// Plays samples at once, as they come from a reader; here the same as AddSamples.
        /// </summary>
        public void AddSamplesDirectly(byte[] buffer, int offset, int count)
        {
            AddSamples(buffer, offset, count);
        }

        public void Dispose()
        {
            StopRecording();
        }

        private byte[] NextChunk()
        {
            var chunk = new byte[ChunkSamples * 2];
            for (int i = 0; i < ChunkSamples; i++, phase++)
            {
                var sample = (short)(short.MaxValue / 4 * Math.Sin(2 * Math.PI * 440 * phase / 8000));
                chunk[2 * i] = (byte)sample;
                chunk[2 * i + 1] = (byte)(sample >> 8);
            }
            return chunk;
        }
    }
}
