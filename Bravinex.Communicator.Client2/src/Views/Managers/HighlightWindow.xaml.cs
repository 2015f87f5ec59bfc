using System.Windows;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;

namespace Bravinex.Communicator.Client2.Views.Managers
{
    /// <summary>
    /// Outlines the screen shared in a conference (ConferenceVM2). One frame at a time: showing
    /// it again moves it to the new screen.
    /// </summary>
    public partial class HighlightWindow : Window
    {
        private static HighlightWindow border;

        public HighlightWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the frame over the given screen bounds, which are in device pixels.
        /// </summary>
        public static void ShowBorder(Rectangle bounds)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (border == null)
                {
                    border = new HighlightWindow();
                }

                // Window positions are in device-independent units.
                var source = PresentationSource.FromVisual(Application.Current.MainWindow);
                var toDip = source?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
                var topLeft = toDip.Transform(new Point(bounds.Left, bounds.Top));
                var bottomRight = toDip.Transform(new Point(bounds.Right, bounds.Bottom));

                border.Left = topLeft.X;
                border.Top = topLeft.Y;
                border.Width = bottomRight.X - topLeft.X;
                border.Height = bottomRight.Y - topLeft.Y;
                border.Show();
            });
        }

        public static void HideBorder()
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                border?.Close();
                border = null;
            });
        }
    }
}
