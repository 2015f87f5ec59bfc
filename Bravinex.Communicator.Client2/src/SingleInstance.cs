using System;
using System.Threading;

namespace Bravinex.Communicator.Client2
{
    /// <summary>
    /// Keeps one copy of the client per user session: the first copy holds a named mutex, and a
    /// later copy asks it (by a broadcast window message) to show its window.
    /// </summary>
    public static class SingleInstance
    {
        private const string Name = "Bravinex.Communicator.Client";

        /// <summary>
        /// How long a restarted copy waits for the copy it replaces to go away.
        /// </summary>
        private static readonly TimeSpan PreviousInstanceTimeout = TimeSpan.FromSeconds(30);

        private static Mutex mutex;

        /// <summary>
        /// The message the first copy's window receives when another copy starts.
        /// </summary>
        public static readonly int WmShowfirstinstance = WinApi.RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|" + Name);

        /// <summary>
        /// True when this is the only copy. With waitForPreviousInstance (a copy started by the
        /// logout of the previous one, which is still closing) the mutex is waited for instead.
        /// </summary>
        public static bool Start(bool waitForPreviousInstance)
        {
            mutex = new Mutex(true, "Local\\" + Name, out bool onlyInstance);
            if (!onlyInstance && waitForPreviousInstance)
            {
                try
                {
                    onlyInstance = mutex.WaitOne(PreviousInstanceTimeout);
                }
                catch (AbandonedMutexException)
                {
                    // The previous copy ended without releasing it; the mutex is ours now.
                    onlyInstance = true;
                }
            }

            return onlyInstance;
        }

        public static void ShowFirstInstance()
        {
            WinApi.PostMessage((IntPtr)WinApi.HWND_BROADCAST, WmShowfirstinstance, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Releases the mutex this copy holds; the mutex itself stays open, so later copies still
        /// find this one.
        /// </summary>
        public static void Stop()
        {
            mutex?.ReleaseMutex();
        }
    }
}
