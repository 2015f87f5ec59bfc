using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Keeps the last samples of a value with their times and averages them over time.
    /// </summary>
    public class Prober
    {
        private readonly int size;
        private readonly Queue<(double time, double value)> samples = new Queue<(double, double)>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        public Prober(int size)
        {
            this.size = size;
        }

        public void AddProbe(double value)
        {
            lock (samples)
            {
                samples.Enqueue((clock.Elapsed.TotalSeconds, value));
                while (samples.Count > size)
                {
                    samples.Dequeue();
                }
            }
        }

        /// <summary>
        /// The sum of the kept samples per second from the oldest of them until now.
        /// </summary>
        public double AveragePerSecond
        {
            get
            {
                lock (samples)
                {
                    if (samples.Count == 0)
                    {
                        return 0;
                    }
                    var seconds = clock.Elapsed.TotalSeconds - samples.Peek().time;
                    return seconds > 0 ? samples.Sum(s => s.value) / seconds : 0;
                }
            }
        }
    }
}
