// Stand-in for MaterialDesignThemes.Wpf's PaletteHelper: puts a swatch's hues into the
// application's resources under the toolkit's brush keys (PrimaryHueLight/Mid/DarkBrush with
// their ...ForegroundBrush, SecondaryAccentBrush and SecondaryAccentForegroundBrush), so whatever
// uses those keys as DynamicResource takes the colours.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MaterialDesignColors;

namespace MaterialDesignThemes.Wpf
{
    public class PaletteHelper
    {
        /// <summary>
        /// Light, mid and dark primary brushes from the swatch's 200, 500 and 700 hues.
        /// </summary>
        public void ReplacePrimaryColor(Swatch swatch)
        {
            var hues = swatch.PrimaryHues.ToList();
            SetHue("PrimaryHueLight", hues[2]);
            SetHue("PrimaryHueMid", hues[5]);
            SetHue("PrimaryHueDark", hues[7]);
        }

        /// <summary>
        /// The accent brushes from the swatch's A200 hue; a swatch without accents is refused.
        /// </summary>
        public void ReplaceAccentColor(Swatch swatch)
        {
            var hue = swatch.AccentExemplarHue ?? throw new ArgumentException("The swatch " + swatch.Name + " has no accent hues.", nameof(swatch));
            SetHue("SecondaryAccent", hue);
        }

        private static void SetHue(string key, Hue hue)
        {
            SetBrush(key + "Brush", hue.Color);
            SetBrush(key + "ForegroundBrush", hue.Foreground);
        }

        private static void SetBrush(string key, Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            Application.Current.Resources[key] = brush;
        }
    }
}
