using System.Diagnostics;
using ByteSizeLib;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// What is known about one connection: the throughput its probes measured, the average upload
    /// speed of the last seconds and how long ago something arrived.
    /// </summary>
    public class ConnectionStats
    {
        private const double UploadWindowMs = 2000;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly object uploadLock = new object();
        private double windowStartMs;
        private long windowBytes;
        private double lastInteractionMs;

        public ByteSize EstimatedUploadTroughput { get; set; }

        public double TimeBetweenProbePacketsMs { get; set; }

        /// <summary>
        /// Bytes per second sent over the current window of two seconds.
        /// </summary>
        public ByteSize AvgUploadSpeed
        {
            get
            {
                lock (uploadLock)
                {
                    var elapsedMs = clock.Elapsed.TotalMilliseconds - windowStartMs;
                    return ByteSize.FromBytes(elapsedMs > 0 ? windowBytes * 1000.0 / elapsedMs : 0);
                }
            }
        }

        /// <summary>
        /// Milliseconds since data last arrived on the connection.
        /// </summary>
        public double LastInteractionElapsed => clock.Elapsed.TotalMilliseconds - lastInteractionMs;

        public void RegisterUpload(int bytes)
        {
            lock (uploadLock)
            {
                var nowMs = clock.Elapsed.TotalMilliseconds;
                if (nowMs - windowStartMs > UploadWindowMs)
                {
                    windowStartMs = nowMs;
                    windowBytes = 0;
                }
                windowBytes += bytes;
            }
        }

        public void RegisterDownload(int bytes)
        {
            if (bytes > 0)
            {
                lastInteractionMs = clock.Elapsed.TotalMilliseconds;
            }
        }
    }
}
