using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Mat = OpenCvSharp.Mat;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Bravinex.Conferencing.Client.Tools.Images
{
    /// <summary>
    /// A picture views bind to (Image) that video frames are written into. The bitmap is kept
    /// while frames keep their size and format and only its pixels are overwritten, so each frame
    /// shows without a new bitmap; a frame of another size or format replaces it. Write on the
    /// thread that owns the bitmap (the UI thread).
    /// </summary>
    public class WritableSource : INotifyPropertyChanged
    {
        private WriteableBitmap image;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The last written frame; null until the first one (callers set null to clear it).
        /// </summary>
        public WriteableBitmap Image
        {
            get { return image; }
            set
            {
                if (image != value)
                {
                    image = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Image)));
                }
            }
        }

        /// <summary>
        /// Writes the pixels of a picture held by OpenCV, row by row with its own stride.
        /// </summary>
        public BitmapSource PtrToBitmapSource(Mat frame, PixelFormat format)
        {
            return Write(frame.Data, frame.Width, frame.Height, (int)frame.Step(), format);
        }

        /// <summary>
        /// Writes pixels in unmanaged memory: rows of the format's pixels without padding.
        /// </summary>
        public BitmapSource PtrToBitmapSource(IntPtr data, int width, int height, PixelFormat format)
        {
            return Write(data, width, height, Stride(width, format), format);
        }

        /// <summary>
        /// Writes pixels given as bytes: rows of the format's pixels without padding.
        /// </summary>
        public BitmapSource BytesToBitmapSource(byte[] data, int width, int height, PixelFormat format)
        {
            var bitmap = Prepare(width, height, format);
            bitmap.WritePixels(new Int32Rect(0, 0, width, height), data, Stride(width, format), 0);
            return bitmap;
        }

        private BitmapSource Write(IntPtr data, int width, int height, int stride, PixelFormat format)
        {
            var bitmap = Prepare(width, height, format);
            bitmap.WritePixels(new Int32Rect(0, 0, width, height), data, stride * height, stride);
            return bitmap;
        }

        private WriteableBitmap Prepare(int width, int height, PixelFormat format)
        {
            var mediaFormat = ToMediaFormat(format);
            if (Image == null || Image.PixelWidth != width || Image.PixelHeight != height || Image.Format != mediaFormat)
            {
                Image = new WriteableBitmap(width, height, 96, 96, mediaFormat, null);
            }
            return Image;
        }

        private static int Stride(int width, PixelFormat format)
        {
            return (width * ToMediaFormat(format).BitsPerPixel + 7) / 8;
        }

        /// <summary>
        /// GDI+ formats name the channels from the highest byte, so 24-bit "RGB" is blue, green,
        /// red in memory, as OpenCV keeps its pictures.
        /// </summary>
        private static System.Windows.Media.PixelFormat ToMediaFormat(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.Format24bppRgb:
                    return PixelFormats.Bgr24;
                case PixelFormat.Format32bppRgb:
                    return PixelFormats.Bgr32;
                case PixelFormat.Format32bppArgb:
                    return PixelFormats.Bgra32;
                default:
                    throw new NotSupportedException("Pixel format " + format + " is not supported.");
            }
        }
    }
}
