// Stand-in for Xceed.Wpf.Toolkit.Primitives' ItemSelectionChangedEventArgs: which item of a
// CheckComboBox was ticked (IsSelected) or unticked.
using System.Windows;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

    public class ItemSelectionChangedEventArgs : RoutedEventArgs
    {
        public ItemSelectionChangedEventArgs(RoutedEvent routedEvent, object source, object item, bool isSelected)
            : base(routedEvent, source)
        {
            this.Item = item;
            this.IsSelected = isSelected;
        }

        public object Item { get; }

        public bool IsSelected { get; }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((ItemSelectionChangedEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
