using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Bravinex.Conferencing.Common.Model;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Measures a link with probe pairs: two probes sent back to back arrive apart by the time the
    /// link needs for one probe, so the gap between them gives the bytes per second.
    /// </summary>
    public class ThroughputEstimator
    {
        private readonly ConcurrentDictionary<Guid, double> firstArrivals = new ConcurrentDictionary<Guid, double>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Notes the first probe of a pair and gives false; for the second gives true and the
        /// milliseconds since the first.
        /// </summary>
        public bool TryGetElapsed(out double elapsedMs, Guid sequenceId)
        {
            var nowMs = clock.Elapsed.TotalMilliseconds;
            if (firstArrivals.TryRemove(sequenceId, out var firstMs))
            {
                elapsedMs = nowMs - firstMs;
                return true;
            }
            firstArrivals[sequenceId] = nowMs;
            elapsedMs = 0;
            return false;
        }

        /// <summary>
        /// The bytes per second of a link that took timeMs for one probe; a gap too small to
        /// measure counts as a hundredth of a millisecond.
        /// </summary>
        public double EstimateBPS(double timeMs)
        {
            return ProbePacket.probe.Length / (Math.Max(timeMs, 0.01) / 1000);
        }
    }
}
