using System;
using System.Threading;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    /// <summary>
    /// Turns the "is typing" reports of another user into a state: active at each report, and
    /// inactive once no report has come for the timeout.
    /// </summary>
    public class TypingReciever
    {
        private readonly TimeSpan timeout;
        private readonly Action<bool> activeChanged;
        private readonly Timer timer;

        /// <param name="timeoutSeconds">Seconds after the last report at which typing ends.</param>
        /// <param name="activeChanged">Called with true at each report (so a view that hid the
        /// indicator meanwhile shows it again) and with false, on a timer thread, when typing
        /// ends.</param>
        public TypingReciever(int timeoutSeconds, Action<bool> activeChanged)
        {
            this.timeout = TimeSpan.FromSeconds(timeoutSeconds);
            this.activeChanged = activeChanged;
            this.timer = new Timer(_ => this.activeChanged?.Invoke(false), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Called at each typing report received.
        /// </summary>
        public void OnReceive()
        {
            this.timer.Change(this.timeout, Timeout.InfiniteTimeSpan);
            this.activeChanged?.Invoke(true);
        }
    }
}
