/*
 * Turns one captured frame, either an OpenCV Mat or a Bitmap, into a video upload packet. The
 * frame goes through the shared MultiResEncoder, and each encoded output becomes a VideoFrame with
 * its own size. Bitmaps are first copied into a reused 3-bytes-per-pixel buffer. Every path reads
 * the same stopwatch and previous timestamp, so each packet carries the milliseconds since the
 * packet before it.
 */
using Bravinex.Conferencing.Client.Tools;
using Bravinex.Conferencing.Client.Tools.Images;
using Bravinex.Conferencing.Common.Model;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using VP8Codec;

namespace Bravinex.Conferencing.Client.Factory
{
    public class PacketFactory
    {
        private Stopwatch watch;
        MultiResEncoder encoder;
        /// <summary>
        /// Stopwatch time in milliseconds when the last packet was built; it is 0 until then, so
        /// the first delta runs from construction.
        /// </summary>
        private double peviousElapsed;
        private byte[] bytes;

        public PacketFactory(MultiResEncoder encoder)
        {
            this.encoder = encoder;
            watch = new Stopwatch();
            watch.Start();
        }

        public FrameUploadPacket Create(string id, object image, int width, int height, int maxResolutions = 3, bool forceKeyFrame = false)
        {
            if (image is Mat mat)
            {
                // Sends the Mat's native data pointer; the size comes from the caller, not from
                // the Mat.
                return Create(id, mat.Data, width, height, maxResolutions, forceKeyFrame);
            }
            else if (image is Bitmap bmp)
            {
                return Create(id, bmp, maxResolutions, forceKeyFrame);
            }

            // Any other image type gives no packet.
            return null;
        }

        private FrameUploadPacket Create(string id, IntPtr image, int width, int height, int maxResolutions = 3, bool forceKeyFrame = false)
        {
            var arr = encoder.Encode(image, forceKeyFrame);
            // The time is read after encoding, so the delta includes encode time.
            var elapsed = watch.Elapsed.TotalMilliseconds;
            var deltaElapsed = elapsed - peviousElapsed;
            var list = new List<VideoFrame>();
            int counter = 0;
            // After reversal, item n is labelled a quarter of the size doubled n times. For
            // 1280x720 that gives 320x180, 640x360 and 1280x720. Items past maxResolutions are
            // skipped.
            foreach (var arrItem in arr.Reverse())
            {
                if (counter < maxResolutions)
                {
                    // Dividing before multiplying truncates, so a width of 1282 ends up as 1280.
                    var w = (width / 4) * (int)Math.Pow(2, counter);
                    var h = (height / 4) * (int)Math.Pow(2, counter);
                    list.Add(new VideoFrame(arrItem, w, h, deltaElapsed, encoder.IsKeyFrame));
                }
                counter++;
            }
            peviousElapsed = elapsed;

            return new FrameUploadPacket(id, list.ToArray(), MediaType.Video);
        }

        private FrameUploadPacket Create(string id, int imgWidth, int imgHeight, byte[] bytes, int maxResolutions, bool forceKeyFrame = false)
        {
            var arr = encoder.Encode(bytes, forceKeyFrame);
            var elapsed = watch.Elapsed.TotalMilliseconds;
            var deltaElapsed = elapsed - peviousElapsed;
            var list = new List<VideoFrame>();
            int counter = 0;
            foreach (var arrItem in arr.Reverse())
            {
                if (counter < maxResolutions)
                {
                    var w = (imgWidth / 4) * (int)Math.Pow(2, counter);
                    var h = (imgHeight / 4) * (int)Math.Pow(2, counter);
                    list.Add(new VideoFrame(arrItem, w, h, deltaElapsed, encoder.IsKeyFrame));
                }
                counter++;
            }
            peviousElapsed = elapsed;

            return new FrameUploadPacket(id, list.ToArray(), MediaType.Video);
        }

        public static SoundPacket CreateSoundPacket(string id, byte[] audioBytes)
        {
            return new SoundPacket(id, audioBytes);
        }

        private FrameUploadPacket Create(string id, Bitmap bmp, int maxResolutions = 3, bool forceKeyFrame = false)
        {
            // The buffer is reallocated only when the pixel count changes; on the first call it is
            // null, so it is allocated.
            if (bytes?.Length != (bmp.Width * bmp.Height * 3))
            {
                bytes = new byte[bmp.Width * bmp.Height * 3];
            }
            ImageTools.BitmapToByteArray(bmp, ref bytes);
            return Create(id, bmp.Width, bmp.Height, bytes, maxResolutions, forceKeyFrame);

        }
    }
}
