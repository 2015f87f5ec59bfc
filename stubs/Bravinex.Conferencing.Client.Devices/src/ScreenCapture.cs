// Stand-in for capturing the client's screens (their pictures are not available here).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Bravinex.Conferencing.Common.Abstract;

namespace Bravinex.Conferencing.Client.Tools.Videos
{
    /// <summary>
    /// Shares one screen: while capture is enabled, generated pictures of the screen's size, one
    /// every frame interval: a bar that moves down a dark field from frame to frame.
    /// </summary>
    public class ScreenCapture : ICapturer
    {
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly int screenIndex;
        private readonly int frameIntervalMs;
        private bool enabled;
        private int frame;
        private Bitmap picture;

        /// <param name="screenIndex">The screen's index in Screen.AllScreens.</param>
        /// <param name="frameIntervalMs">The time between two pictures.</param>
        public ScreenCapture(int screenIndex, int frameIntervalMs)
        {
            this.screenIndex = screenIndex;
            this.frameIntervalMs = frameIntervalMs;
        }

        /// <summary>
        /// The bounds of every screen in Screen.AllScreens order, scaled together so the whole
        /// desktop fits into width x height with its top left corner at 0, 0: a map to pick a
        /// screen from.
        /// </summary>
        public static IEnumerable<Rectangle> GetScreensBounds(int width, int height)
        {
            var screens = Screen.AllScreens.Select(s => s.Bounds).ToList();
            var desktop = screens.Aggregate(Rectangle.Union);
            var scale = Math.Min((double)width / desktop.Width, (double)height / desktop.Height);
            return screens.Select(b => new Rectangle(
                (int)((b.X - desktop.X) * scale),
                (int)((b.Y - desktop.Y) * scale),
                (int)(b.Width * scale),
                (int)(b.Height * scale)));
        }

        /// <summary>
        /// The shared screen; an index that names no screen means the primary one.
        /// </summary>
        public Screen GetSelectedScreen()
        {
            var screens = Screen.AllScreens;
            return screenIndex >= 0 && screenIndex < screens.Length ? screens[screenIndex] : Screen.PrimaryScreen;
        }

        public void EnableCapture()
        {
            enabled = true;
        }

        public Task DisableCapture()
        {
            enabled = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// A picture of 24-bit pixels of the screen's size while enabled, null otherwise; it waits
        /// for the time of its next frame. The picture is overwritten by the next call.
        /// </summary>
        public object Capture(out int width, out int height)
        {
            var bounds = GetSelectedScreen().Bounds;
            width = bounds.Width;
            height = bounds.Height;
            var wait = (frame + 1) * frameIntervalMs - clock.Elapsed.TotalMilliseconds;
            if (wait > 0)
            {
                Thread.Sleep((int)wait);
            }
            if (!enabled)
            {
                return null;
            }
            if (picture == null || picture.Width != width || picture.Height != height)
            {
                picture?.Dispose();
                picture = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            }
            using (var graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.DarkSlateBlue);
                graphics.FillRectangle(Brushes.White, 0, frame++ * 8 % height, width, 16);
            }
            return picture;
        }
    }
}
