using System;
using System.Runtime.InteropServices;

namespace Bravinex.Communicator.Client2
{
    /// <summary>
    /// The few Windows calls the single-instance handling needs.
    /// </summary>
    public static class WinApi
    {
        public const int HWND_BROADCAST = 0xffff;
        private const int SW_SHOWNORMAL = 1;

        [DllImport("user32", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string message);

        [DllImport("user32")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32")]
        private static extern bool ShowWindow(IntPtr hwnd, int command);

        [DllImport("user32")]
        private static extern bool SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Restores the window and brings it to the front.
        /// </summary>
        public static void ShowToFront(IntPtr window)
        {
            ShowWindow(window, SW_SHOWNORMAL);
            SetForegroundWindow(window);
        }
    }
}
