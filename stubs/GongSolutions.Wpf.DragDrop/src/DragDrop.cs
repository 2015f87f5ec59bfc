// Stand-in for GongSolutions.Wpf.DragDrop's DragDrop attached properties: wires WPF's drag and
// drop to IDropTarget handlers. IsDragSource lets the items of an ItemsControl (or the element's
// DataContext) be dragged; IsDropTarget passes drags over the element to its DropHandler (the
// element's DataContext when that is an IDropTarget and no DropHandler is set), which decides the
// effect and the highlight and does the drop. The innermost drop target under the mouse handles it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

        private static readonly DependencyProperty ShownAdornerProperty = DependencyProperty.RegisterAttached(
            "ShownAdorner", typeof(Adorner), typeof(DragDrop), new PropertyMetadata(null));

        private const string DataFormat = "GongSolutions.Wpf.DragDrop";

        /// <summary>
        /// The mouse went down on a draggable item; a drag starts once it moves far enough.
        /// </summary>
        private static PendingDrag pending;

        /// <summary>
        /// The drag in progress that started at a drag source of this application.
        /// </summary>
        private static IDragInfo currentDrag;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= SourceMouseDown;
            element.PreviewMouseMove -= SourceMouseMove;
            element.PreviewMouseLeftButtonUp -= SourceMouseUp;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += SourceMouseDown;
                element.PreviewMouseMove += SourceMouseMove;
                element.PreviewMouseLeftButtonUp += SourceMouseUp;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewDragEnter -= TargetDragOver;
            element.PreviewDragOver -= TargetDragOver;
            element.PreviewDragLeave -= TargetDragLeave;
            element.PreviewDrop -= TargetDrop;
            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.PreviewDragEnter += TargetDragOver;
                element.PreviewDragOver += TargetDragOver;
                element.PreviewDragLeave += TargetDragLeave;
                element.PreviewDrop += TargetDrop;
            }
        }

        private static void SourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var source = (UIElement)sender;
            pending = null;

            // In an ItemsControl the item under the mouse is dragged (none on its empty parts or
            // scroll bars); any other element drags its DataContext.
            object item;
            UIElement itemElement;
            if (source is ItemsControl itemsControl)
            {
                itemElement = itemsControl.ContainerFromElement(e.OriginalSource as DependencyObject) as UIElement;
                if (itemElement == null)
                    return;
                item = itemsControl.ItemContainerGenerator.ItemFromContainer(itemElement);
            }
            else
            {
                itemElement = source;
                item = (source as FrameworkElement)?.DataContext;
            }

            if (item != null)
                pending = new PendingDrag(source, item, e.GetPosition(source), e.GetPosition(itemElement));
        }

        private static void SourceMouseMove(object sender, MouseEventArgs e)
        {
            var drag = pending;
            if (drag == null || drag.Source != sender || e.LeftButton != MouseButtonState.Pressed)
                return;

            var moved = e.GetPosition(drag.Source) - drag.Start;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            pending = null;
            currentDrag = new DragInfo(drag.Item, drag.PositionInItem);
            try
            {
                System.Windows.DragDrop.DoDragDrop(drag.Source, new DataObject(DataFormat, drag.Item),
                    DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
            finally
            {
                currentDrag = null;
            }
        }

        private static void SourceMouseUp(object sender, MouseButtonEventArgs e)
        {
            pending = null;
        }

        private static void TargetDragOver(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            var handler = HandlerOf(target, e);
            if (handler == null)
                return;

            var dropInfo = new DropInfo(target, e, currentDrag);
            handler.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
            ShowAdorner(target, dropInfo.Effects != DragDropEffects.None ? dropInfo.DropTargetAdorner : null);
        }

        private static void TargetDragLeave(object sender, DragEventArgs e)
        {
            ShowAdorner((UIElement)sender, null);
        }

        private static void TargetDrop(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            ShowAdorner(target, null);
            var handler = HandlerOf(target, e);
            if (handler == null)
                return;

            var dropInfo = new DropInfo(target, e, currentDrag);
            handler.Drop(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        /// <summary>
        /// The handler of target, when target is the innermost drop target under the mouse (the
        /// preview events reach the outer targets first).
        /// </summary>
        private static IDropTarget HandlerOf(UIElement target, DragEventArgs e)
        {
            var element = e.OriginalSource as DependencyObject;
            while (element != null && !(element is UIElement ui && GetIsDropTarget(ui)))
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element)
                    : LogicalTreeHelper.GetParent(element);
            if (element != null && element != target)
                return null;

            return GetDropHandler(target) ?? (target as FrameworkElement)?.DataContext as IDropTarget;
        }

        private static void ShowAdorner(UIElement target, Type adornerType)
        {
            var shown = (Adorner)target.GetValue(ShownAdornerProperty);
            if (shown != null && shown.GetType() == adornerType)
                return;

            var layer = AdornerLayer.GetAdornerLayer(target);
            if (shown != null)
            {
                layer?.Remove(shown);
                target.ClearValue(ShownAdornerProperty);
            }

            if (adornerType != null && layer != null)
            {
                var adorner = (Adorner)Activator.CreateInstance(adornerType, target);
                layer.Add(adorner);
                target.SetValue(ShownAdornerProperty, adorner);
            }
        }

        private class PendingDrag
        {
            public PendingDrag(UIElement source, object item, Point start, Point positionInItem)
            {
                this.Source = source;
                this.Item = item;
                this.Start = start;
                this.PositionInItem = positionInItem;
            }

            public UIElement Source { get; }

            public object Item { get; }

            public Point Start { get; }

            public Point PositionInItem { get; }
        }
    }
}
