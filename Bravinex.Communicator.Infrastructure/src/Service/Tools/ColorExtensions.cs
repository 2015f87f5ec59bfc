using System.Windows.Media;

// In the Service namespace, not Service.Tools: the view models that call these import only
// Bravinex.Communicator.Infrastructure.Service.
namespace Bravinex.Communicator.Infrastructure.Service
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The colour moved towards white (factor 0 to 1) or towards black (factor -1 to 0) by
        /// that share, its alpha kept: 0.5 gives the colour halfway to white.
        /// </summary>
        public static Color ChangeColorBrightness(this Color color, float correctionFactor)
        {
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            return Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue);
        }
    }
}
