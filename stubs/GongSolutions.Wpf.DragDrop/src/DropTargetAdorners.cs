// Stand-in for GongSolutions.Wpf.DragDrop's drop target adorners: the highlight a drop handler
// asks for, drawn as a translucent frame over the drop target.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }

    public class DropTargetHighlightAdorner : Adorner
    {
        private static readonly Brush Fill = Freeze(new SolidColorBrush(Color.FromArgb(0x30, 0x33, 0x99, 0xFF)));
        private static readonly Pen Frame = Freeze(new Pen(new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF)), 2));

        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Fill, Frame, new Rect(this.AdornedElement.RenderSize));
        }

        private static T Freeze<T>(T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
        }
    }
}
