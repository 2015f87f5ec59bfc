using Prism.Mvvm;
using Rectangle = System.Drawing.Rectangle;

namespace Bravinex.Communicator.Client2.ViewModel.Conferences
{
    /// <summary>
    /// One screen in the small map of screens the user picks the shared screen from: its bounds
    /// (already scaled to the map) grown by inflate on every side, a negative inflate leaving a gap
    /// between neighbouring screens.
    /// </summary>
    public class ScreenRectVM : BindableBase
    {
        public ScreenRectVM(Rectangle bounds, int inflate)
        {
            X = bounds.X - inflate;
            Y = bounds.Y - inflate;
            Width = bounds.Width + 2 * inflate;
            Height = bounds.Height + 2 * inflate;
        }

        public int X { get; }

        public int Y { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
