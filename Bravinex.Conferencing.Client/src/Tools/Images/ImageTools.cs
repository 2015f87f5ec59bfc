using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Bravinex.Conferencing.Client.Tools.Images
{
    public static class ImageTools
    {
        /// <summary>
        /// Copies the picture's pixels into bytes as rows of 24-bit blue-green-red pixels without
        /// row padding; bytes must hold width * height * 3.
        /// </summary>
        public static void BitmapToByteArray(Bitmap bmp, ref byte[] bytes)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                var row = bmp.Width * 3;
                for (int y = 0; y < bmp.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, bytes, y * row, row);
                }
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
    }
}
