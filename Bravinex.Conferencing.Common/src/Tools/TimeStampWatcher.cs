using System;
using System.Diagnostics;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Compares the time a sender says passed between its frames with the time that passed here
    /// between their arrivals; the difference adds up to how far the stream lags behind.
    /// </summary>
    public class TimeStampWatcher
    {
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private double? lastArrivalMs;

        /// <summary>
        /// Milliseconds the stream lags behind its sender; never below zero.
        /// </summary>
        public double CurrentDelay { get; private set; }

        /// <summary>
        /// Takes the sender's milliseconds since its previous frame and returns the delay.
        /// </summary>
        public double AddTimestampSample(double senderElapsedMs)
        {
            var nowMs = clock.Elapsed.TotalMilliseconds;
            if (lastArrivalMs.HasValue)
            {
                CurrentDelay = Math.Max(0, CurrentDelay + (nowMs - lastArrivalMs.Value) - senderElapsedMs);
            }
            lastArrivalMs = nowMs;
            return CurrentDelay;
        }

        public void Reset()
        {
            lastArrivalMs = null;
            CurrentDelay = 0;
        }
    }
}
