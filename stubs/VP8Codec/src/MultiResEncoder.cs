// Stand-in for the VP8 codec (native, not available): layers of a frame, passed through unencoded.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VP8Codec
{
    /// <summary>
    /// Turns a frame of 24-bit pixels into three layers, full, half and quarter size, each the raw
    /// pixels of that size. Every thirtieth frame, and any frame asked for, is a keyframe.
    /// </summary>
    public class MultiResEncoder : IDisposable
    {
        private const int KeyFrameInterval = 30;
        private int framesSinceKeyFrame;

        public int width;
        public int height;

        public MultiResEncoder(LayerDefinitions layers)
        {
            width = layers.Width;
            height = layers.Height;
        }

        public bool IsKeyFrame { get; private set; }

        public IEnumerable<byte[]> Encode(IntPtr image, bool forceKeyFrame)
        {
            var pixels = new byte[width * height * 3];
            Marshal.Copy(image, pixels, 0, pixels.Length);
            return Encode(pixels, forceKeyFrame);
        }

        public IEnumerable<byte[]> Encode(byte[] image, bool forceKeyFrame)
        {
            IsKeyFrame = forceKeyFrame || framesSinceKeyFrame >= KeyFrameInterval;
            framesSinceKeyFrame = IsKeyFrame ? 1 : framesSinceKeyFrame + 1;
            return new[] { image, Shrink(image, 2), Shrink(image, 4) };
        }

        /// <summary>
        /// Every step-th pixel of every step-th row.
        /// </summary>
        private byte[] Shrink(byte[] image, int step)
        {
            int w = width / step, h = height / step;
            var layer = new byte[w * h * 3];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Buffer.BlockCopy(image, ((y * step) * width + x * step) * 3, layer, (y * w + x) * 3, 3);
                }
            }
            return layer;
        }

        public void Dispose()
        {
        }
    }
}
