// Stand-in for MaterialDesignThemes.Wpf's PackIcon: a 16x16 icon element. The toolkit's vector
// paths are not served, so each kind is drawn as a Unicode symbol (Segoe UI Symbol) scaled to the
// element's size, in the element's Foreground.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class PackIcon : Control
    {
        private static readonly Dictionary<PackIconKind, string> Glyphs = new Dictionary<PackIconKind, string>
        {
            [PackIconKind.AccountMultiple] = "\U0001F465",
            [PackIconKind.ArchiveSearchOutline] = "\U0001F50D",
            [PackIconKind.BatteryPositive] = "\U0001F50B",
            [PackIconKind.Calendar] = "\U0001F4C5",
            [PackIconKind.CloudSearch] = "\u2601",
            [PackIconKind.History] = "\U0001F558",
            [PackIconKind.Menu] = "\u2630",
            [PackIconKind.NoteText] = "\U0001F4DD",
        };

        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new PropertyMetadata(default(PackIconKind), (d, e) => d.SetValue(GlyphPropertyKey, GlyphOf((PackIconKind)e.NewValue))));

        private static readonly DependencyPropertyKey GlyphPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Glyph), typeof(string), typeof(PackIcon), new PropertyMetadata(GlyphOf(default(PackIconKind))));

        public static readonly DependencyProperty GlyphProperty = GlyphPropertyKey.DependencyProperty;

        static PackIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(typeof(PackIcon)));
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)this.GetValue(KindProperty);
            set => this.SetValue(KindProperty, value);
        }

        /// <summary>
        /// The symbol the template shows for Kind.
        /// </summary>
        public string Glyph => (string)this.GetValue(GlyphProperty);

        private static string GlyphOf(PackIconKind kind)
        {
            return Glyphs.TryGetValue(kind, out var glyph) ? glyph : kind.ToString().Substring(0, 1);
        }
    }
}
