using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    /// <summary>
    /// Flashes a window's caption and taskbar button to draw the user's eye (Windows'
    /// FlashWindowEx).
    /// </summary>
    public static class WindowFlasher
    {
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        /// <summary>
        /// Flashes the window count times. With untilForeground its taskbar button then stays
        /// lit until the window comes to the foreground.
        /// </summary>
        public static void FlashWindow(Window window, uint count, bool untilForeground = false)
        {
            var info = new FLASHWINFO
            {
                hwnd = new WindowInteropHelper(window).Handle,
                dwFlags = untilForeground ? FLASHW_ALL | FLASHW_TIMERNOFG : FLASHW_ALL,
                uCount = count,
                dwTimeout = 0
            };
            info.cbSize = (uint)Marshal.SizeOf(info);
            FlashWindowEx(ref info);
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        [StructLayout(LayoutKind.Sequential)]
        // ReSharper disable once InconsistentNaming
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }
    }
}
