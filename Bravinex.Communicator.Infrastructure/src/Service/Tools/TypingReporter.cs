using System;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    /// <summary>
    /// Passes the user's typing on at most once per interval: the first keystroke is reported at
    /// once, the ones that follow within the interval are not.
    /// </summary>
    public class TypingReporter
    {
        private readonly TimeSpan interval;
        private readonly Action report;
        private DateTime lastReport = DateTime.MinValue;

        public TypingReporter(int intervalSeconds, Action report)
        {
            this.interval = TimeSpan.FromSeconds(intervalSeconds);
            this.report = report;
        }

        /// <summary>
        /// Called at each change of the text being typed.
        /// </summary>
        public void OnType()
        {
            var now = DateTime.UtcNow;
            if (now - this.lastReport >= this.interval)
            {
                this.lastReport = now;
                this.report?.Invoke();
            }
        }
    }
}
