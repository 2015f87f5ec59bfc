using System;
using System.Runtime.InteropServices;
using System.Timers;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    /// <summary>
    /// Watches the time since the user last touched the keyboard or mouse (Windows' last input
    /// time) and reports true once it reaches the idle limit, then false at the next input.
    /// </summary>
    public class IdleReporter : IDisposable
    {
        private const double CheckIntervalMs = 1000;

        private readonly Action<bool> idleChanged;
        private readonly uint idleLimitMs;
        private readonly Timer timer;
        private bool isIdle;

        /// <param name="idleChanged">Called on a timer thread with the new state.</param>
        /// <param name="idleSeconds">Seconds without input that make the user idle.</param>
        public IdleReporter(Action<bool> idleChanged, int idleSeconds)
        {
            this.idleChanged = idleChanged;
            this.idleLimitMs = (uint)idleSeconds * 1000;
            this.timer = new Timer(CheckIntervalMs) { AutoReset = true };
            this.timer.Elapsed += this.Check;
            this.timer.Start();
        }

        public void Dispose()
        {
            this.timer.Stop();
            this.timer.Dispose();
        }

        private void Check(object sender, ElapsedEventArgs e)
        {
            var idle = GetIdleTimeMs() >= this.idleLimitMs;
            if (idle != this.isIdle)
            {
                this.isIdle = idle;
                this.idleChanged?.Invoke(idle);
            }
        }

        /// <summary>
        /// Milliseconds since the last input; the tick counts wrap together, so the unsigned
        /// difference stays right.
        /// </summary>
        private static uint GetIdleTimeMs()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            GetLastInputInfo(ref info);
            return unchecked((uint)Environment.TickCount - info.dwTime);
        }

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
    }
}
