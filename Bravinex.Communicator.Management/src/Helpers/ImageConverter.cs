using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Bravinex.Communicator.Management.Helpers
{
    public static class ImageConverter
    {
        /// <summary>
        /// The image the stream holds, written anew in the given format, from the stream's start.
        /// </summary>
        public static Stream ConvertImage(Stream input, ImageFormat format)
        {
            var output = new MemoryStream();
            using (var image = Image.FromStream(input))
            {
                image.Save(output, format);
            }
            output.Position = 0;
            return output;
        }
    }
}
