using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Imaging;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    /// <summary>
    /// Conversions between WPF bitmaps, files, bytes and GDI+ bitmaps. The BitmapImages made here
    /// are fully read and frozen, so they hold no file open and any thread may use them.
    /// </summary>
    public static class ImageTools
    {
        /// <summary>
        /// A GDI+ copy of the image, transparency kept.
        /// </summary>
        public static Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(stream);
                using (var bitmap = new Bitmap(stream))
                {
                    // The copy does not need the stream, which GDI+ would otherwise keep reading.
                    return new Bitmap(bitmap);
                }
            }
        }

        public static BitmapImage BitmapImageFromUri(Uri uri)
        {
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            // The image cache rewrites its files under the same names.
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            image.UriSource = uri;
            image.EndInit();
            image.Freeze();
            return image;
        }

        public static BitmapImage BitmapImageFromBytes(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// The path of the Windows account picture of the user (the shell writes it to a file
        /// there when asked).
        /// </summary>
        public static string GetUserTilePath(string userName)
        {
            var path = new StringBuilder(1000);
            GetUserTilePath(userName, 0x80000000, path, path.Capacity);
            return path.ToString();
        }

        /// <summary>
        /// shell32's unnamed export 261 (SHGetUserPicturePath).
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "#261", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void GetUserTilePath(string userName, uint flags, StringBuilder path, int pathLength);
    }
}
