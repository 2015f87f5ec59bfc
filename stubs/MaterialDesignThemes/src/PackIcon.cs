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
            [PackIconKind.Account] = "\U0001F464",
            [PackIconKind.AccountCircle] = "\U0001F464",
            [PackIconKind.AccountMultiple] = "\U0001F465",
            [PackIconKind.AccountPlus] = "\U0001F464+",
            [PackIconKind.AccountRemove] = "\U0001F464\u2212",
            [PackIconKind.Alert] = "\u26A0",
            [PackIconKind.AlertCircle] = "\u26A0",
            [PackIconKind.ArchiveSearchOutline] = "\U0001F50D",
            [PackIconKind.ArrowLeft] = "\u2190",
            [PackIconKind.ArrowRight] = "\u2192",
            [PackIconKind.BatteryPositive] = "\U0001F50B",
            [PackIconKind.Bell] = "\U0001F514",
            [PackIconKind.Calendar] = "\U0001F4C5",
            [PackIconKind.CalendarClock] = "\U0001F4C5",
            [PackIconKind.CalendarPlus] = "\U0001F4C5",
            [PackIconKind.Check] = "\u2713",
            [PackIconKind.ChevronDown] = "\u25BE",
            [PackIconKind.ChevronLeft] = "\u2039",
            [PackIconKind.ChevronRight] = "\u203A",
            [PackIconKind.ChevronUp] = "\u25B4",
            [PackIconKind.Clock] = "\U0001F552",
            [PackIconKind.Close] = "\u2715",
            [PackIconKind.CloudSearch] = "\u2601",
            [PackIconKind.Cog] = "\u2699",
            [PackIconKind.Delete] = "\U0001F5D1",
            [PackIconKind.DotsVertical] = "\u22EE",
            [PackIconKind.Download] = "\u2B07",
            [PackIconKind.Email] = "\u2709",
            [PackIconKind.Emoticon] = "\u263A",
            [PackIconKind.Eye] = "\U0001F441",
            [PackIconKind.File] = "\U0001F4C4",
            [PackIconKind.Folder] = "\U0001F4C1",
            [PackIconKind.History] = "\U0001F558",
            [PackIconKind.Home] = "\u2302",
            [PackIconKind.Information] = "\u2139",
            [PackIconKind.Key] = "\U0001F511",
            [PackIconKind.Lock] = "\U0001F512",
            [PackIconKind.Logout] = "\u238B",
            [PackIconKind.Magnify] = "\U0001F50D",
            [PackIconKind.Menu] = "\u2630",
            [PackIconKind.Message] = "\U0001F4AC",
            [PackIconKind.MessageText] = "\U0001F4AC",
            [PackIconKind.Microphone] = "\U0001F3A4",
            [PackIconKind.MicrophoneOff] = "\U0001F3A4\u0338",
            [PackIconKind.Minus] = "\u2212",
            [PackIconKind.Monitor] = "\U0001F5A5",
            [PackIconKind.NoteText] = "\U0001F4DD",
            [PackIconKind.Paperclip] = "\U0001F4CE",
            [PackIconKind.Pencil] = "\u270E",
            [PackIconKind.Phone] = "\U0001F4DE",
            [PackIconKind.PhoneHangup] = "\U0001F4DE\u0338",
            [PackIconKind.Plus] = "+",
            [PackIconKind.Power] = "\u23FB",
            [PackIconKind.Refresh] = "\u27F3",
            [PackIconKind.Send] = "\u27A4",
            [PackIconKind.Settings] = "\u2699",
            [PackIconKind.Star] = "\u2605",
            [PackIconKind.Upload] = "\u2B06",
            [PackIconKind.Video] = "\U0001F4F9",
            [PackIconKind.VideoOff] = "\U0001F4F9\u0338",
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
