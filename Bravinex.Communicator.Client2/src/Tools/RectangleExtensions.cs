/*
 * Extension helpers that return adjusted copies of a WPF Rect and test whether two rectangles
 * overlap.
 */
namespace Bravinex.Communicator.Client2.Tools
{
    using System.Windows;

    public static class RectangleExtensions
    {
        public static Rect MoveToX(this Rect rectangle, int x)
        {
            return new Rect(x, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// Rect rejects a negative width, so an amount that drives Width below zero throws.
        /// </summary>
        public static Rect AddToWidth(this Rect rectangle, int amount)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width + amount, rectangle.Height);
        }

        public static Rect SetWidth(this Rect rectangle, int width)
        {
            return new Rect(rectangle.X, rectangle.Y, width, rectangle.Height);
        }

        public static Rect MoveToY(this Rect rectangle, int y)
        {
            return new Rect(rectangle.X, y, rectangle.Width, rectangle.Height);
        }

        public static bool IsOverlaping(this Rect rectangle, Rect rect)
        {
            // The comparisons are strict, so rectangles that only share an edge, e.g. one with
            // Right 10 and another with Left 10, do not count as overlapping.
            return rectangle.Right > rect.Left && rectangle.Left < rect.Right && rectangle.Bottom > rect.Top
                   && rectangle.Top < rect.Bottom;
        }
    }
}
