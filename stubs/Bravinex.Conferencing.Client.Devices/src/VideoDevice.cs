// Stand-in for the client's camera (not available here).
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Bravinex.Conferencing.Common.Abstract;

namespace Bravinex.Conferencing.Client.Tools.Videos
{
    /// <summary>
    /// A camera that gives generated pictures of its resolution while capture is enabled, fifteen
    /// a second: a bar that moves across a grey field from frame to frame.
    /// </summary>
    public class VideoDevice : ICapturer
    {
        private const double FrameIntervalMs = 1000.0 / 15;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private bool enabled;
        private int frame;

        public VideoDevice(int deviceIndex, int width, int height)
        {
            ChangeResolution(width, height);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void ChangeResolution(int width, int height)
        {
            Width = width;
            Height = height;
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
        /// A picture of 24-bit pixels while enabled, null otherwise; like a camera it waits for
        /// the time of its next frame.
        /// </summary>
        public object Capture(out int width, out int height)
        {
            width = Width;
            height = Height;
            var wait = (frame + 1) * FrameIntervalMs - clock.Elapsed.TotalMilliseconds;
            if (wait > 0)
            {
                Thread.Sleep((int)wait);
            }
            if (!enabled)
            {
                return null;
            }
            var picture = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.Gray);
                graphics.FillRectangle(Brushes.White, frame++ * 8 % Width, 0, 16, Height);
            }
            return picture;
        }
    }
}
