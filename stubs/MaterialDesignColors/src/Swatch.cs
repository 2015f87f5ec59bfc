// Stand-in for MaterialDesignColors' Swatch and Hue: one colour of the Material Design palette
// with its primary hues (50-900) and, for accented colours, its accent hues (A100-A700).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace MaterialDesignColors
{
    /// <summary>
    /// One shade of a swatch, with the foreground that reads on it.
    /// </summary>
    public class Hue
    {
        public Hue(string name, Color color, Color foreground)
        {
            this.Name = name;
            this.Color = color;
            this.Foreground = foreground;
        }

        public string Name { get; }

        public Color Color { get; }

        public Color Foreground { get; }

        public override string ToString() => this.Name;
    }

    public class Swatch
    {
        public Swatch(string name, IEnumerable<Hue> primaryHues, IEnumerable<Hue> accentHues)
        {
            this.Name = name;
            this.PrimaryHues = primaryHues.ToList();
            this.AccentHues = accentHues.ToList();
        }

        public string Name { get; }

        public IEnumerable<Hue> PrimaryHues { get; }

        public IEnumerable<Hue> AccentHues { get; }

        /// <summary>
        /// The A200 hue; null for colours without accents.
        /// </summary>
        public Hue AccentExemplarHue => this.AccentHues.ElementAtOrDefault(1);

        public bool IsAccented => this.AccentHues.Any();

        public override string ToString() => this.Name;
    }
}
