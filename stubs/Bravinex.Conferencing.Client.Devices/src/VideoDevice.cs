// Stand-in for the client's camera (not available here).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Bravinex.Conferencing.Common;
using Bravinex.Conferencing.Common.Abstract;
using Mat = OpenCvSharp.Mat;
using MatType = OpenCvSharp.MatType;

namespace Bravinex.Conferencing.Client.Tools.Videos
{
    /// <summary>
    /// A camera that gives generated pictures of its resolution while capture is enabled, fifteen
    /// a second: a bar that moves across a grey field from frame to frame. Each captured picture
    /// is also shown as preview; StartPreview shows pictures without capture.
    /// </summary>
    public class VideoDevice : ICapturer
    {
        private const double FrameIntervalMs = 1000.0 / 15;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly object previewLock = new object();
        private bool enabled;
        private int frame;
        private int previewFrame;
        private Timer previewer;
        private Mat preview;

        public VideoDevice(int deviceIndex, int width, int height)
        {
            ChangeResolution(width, height);
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// A preview picture: 24-bit blue-green-red pixels in one picture that every preview
        /// overwrites, so a receiver keeps it only until the next one.
        /// </summary>
        public event EventHandler<ItemsEventArgs<Mat>> PreviewAvalible;

        /// <summary>
        /// The names of the cameras, in the order of their device indexes.
        /// </summary>
        public static IEnumerable<string> GetAvalibleDevices()
        {
            return new[] { "Generated camera" };
        }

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
        /// Shows pictures as preview, fifteen a second, until StopPreview.
        /// </summary>
        public void StartPreview()
        {
            previewer = previewer ?? new Timer(_ =>
            {
                using (var picture = Draw(previewFrame++, Width, Height))
                {
                    ShowPreview(picture);
                }
            }, null, 0, (int)FrameIntervalMs);
        }

        public void StopPreview()
        {
            previewer?.Dispose();
            previewer = null;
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
            var picture = Draw(frame++, width, height);
            ShowPreview(picture);
            return picture;
        }

        private Bitmap Draw(int number, int width, int height)
        {
            var picture = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(picture))
            {
                graphics.Clear(Color.Gray);
                graphics.FillRectangle(Brushes.White, number * 8 % width, 0, 16, height);
            }
            return picture;
        }

        /// <summary>
        /// Copies the picture into the preview and raises PreviewAvalible; nothing is copied
        /// while nobody listens.
        /// </summary>
        private void ShowPreview(Bitmap picture)
        {
            var handler = PreviewAvalible;
            if (handler == null)
            {
                return;
            }
            Mat shown;
            lock (previewLock)
            {
                if (preview == null || preview.Width != picture.Width || preview.Height != picture.Height)
                {
                    // The previous picture is left to the collector: a receiver may still hold it.
                    preview = new Mat(picture.Height, picture.Width, MatType.CV_8UC3);
                }
                var data = picture.LockBits(new Rectangle(0, 0, picture.Width, picture.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    var row = new byte[picture.Width * 3];
                    var step = (int)preview.Step();
                    for (int y = 0; y < picture.Height; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                        Marshal.Copy(row, 0, preview.Data + y * step, row.Length);
                    }
                }
                finally
                {
                    picture.UnlockBits(data);
                }
                shown = preview;
            }
            handler(this, new ItemsEventArgs<Mat>(shown));
        }
    }
}
