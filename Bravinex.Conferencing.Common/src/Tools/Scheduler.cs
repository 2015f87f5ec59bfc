using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Runs actions no more often than asked: RunIfPending runs an action when it has not run in
    /// the given interval. The static Run(...).Every(...) form keeps one schedule for the process.
    /// </summary>
    public class Scheduler
    {
        private static readonly Scheduler shared = new Scheduler();
        private readonly Dictionary<Delegate, double> lastRunMs = new Dictionary<Delegate, double>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        public static ScheduledAction Run(Action action)
        {
            return new ScheduledAction(shared, action);
        }

        /// <summary>
        /// Runs the action now unless it ran less than intervalMs ago; true when it ran.
        /// </summary>
        public bool RunIfPending(Action action, double intervalMs)
        {
            var nowMs = clock.Elapsed.TotalMilliseconds;
            lock (lastRunMs)
            {
                if (lastRunMs.TryGetValue(action, out var last) && nowMs - last < intervalMs)
                {
                    return false;
                }
                lastRunMs[action] = nowMs;
            }
            action();
            return true;
        }

        public class ScheduledAction
        {
            private readonly Scheduler scheduler;
            private readonly Action action;

            public ScheduledAction(Scheduler scheduler, Action action)
            {
                this.scheduler = scheduler;
                this.action = action;
            }

            public bool Every(double intervalMs)
            {
                return scheduler.RunIfPending(action, intervalMs);
            }
        }
    }
}
