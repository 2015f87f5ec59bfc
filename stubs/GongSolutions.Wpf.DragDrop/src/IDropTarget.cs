// Stand-in for GongSolutions.Wpf.DragDrop's drop handler contract: what a drop target's handler
// (usually the view model) is told about the drag under the mouse, and what it answers.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Decides what a drag over an element marked DragDrop.IsDropTarget may do, and does the drop.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Sets dropInfo.Effects (None refuses the drop) and, for a highlight, DropTargetAdorner.
        /// </summary>
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public interface IDropInfo
    {
        /// <summary>
        /// The dragged item when the drag started at a DragDrop.IsDragSource element, otherwise
        /// the drag's IDataObject (files from the shell, text, ...).
        /// </summary>
        object Data { get; }

        /// <summary>
        /// The drag started at a DragDrop.IsDragSource element; null for drags from elsewhere.
        /// </summary>
        IDragInfo DragInfo { get; }

        /// <summary>
        /// The element marked DragDrop.IsDropTarget.
        /// </summary>
        UIElement VisualTarget { get; }

        /// <summary>
        /// The mouse position relative to VisualTarget.
        /// </summary>
        Point DropPosition { get; }

        DragDropEffects Effects { get; set; }

        /// <summary>
        /// The adorner shown on VisualTarget while the drop is allowed: DropTargetAdorners.Highlight,
        /// or null for none.
        /// </summary>
        Type DropTargetAdorner { get; set; }
    }

    public interface IDragInfo
    {
        /// <summary>
        /// The dragged item.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// Where the mouse was inside the dragged item's element when the drag started.
        /// </summary>
        Point PositionInDraggedItem { get; }
    }

    internal class DragInfo : IDragInfo
    {
        public DragInfo(object data, Point positionInDraggedItem)
        {
            this.Data = data;
            this.PositionInDraggedItem = positionInDraggedItem;
        }

        public object Data { get; }

        public Point PositionInDraggedItem { get; }
    }

    internal class DropInfo : IDropInfo
    {
        public DropInfo(UIElement visualTarget, DragEventArgs e, IDragInfo dragInfo)
        {
            this.VisualTarget = visualTarget;
            this.DragInfo = dragInfo;
            this.Data = dragInfo != null ? dragInfo.Data : e.Data;
            this.DropPosition = e.GetPosition(visualTarget);
        }

        public object Data { get; }

        public IDragInfo DragInfo { get; }

        public UIElement VisualTarget { get; }

        public Point DropPosition { get; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }
    }
}
