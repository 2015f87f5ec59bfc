// Stand-in for Xceed.Wpf.Toolkit's CheckComboBox: a drop-down list of check boxes, one per item
// of ItemsSource (labelled through DisplayMemberPath). Ticking or unticking adds the item to or
// removes it from SelectedItems (the SelectedItemsOverride list when one is bound) and raises
// ItemSelectionChanged; the closed box shows the selected items joined by ", ".
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class CheckComboBox : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemsOverrideProperty = DependencyProperty.Register(
            nameof(SelectedItemsOverride), typeof(IList), typeof(CheckComboBox),
            new PropertyMetadata(null, (d, e) => ((CheckComboBox)d).OnSelectedItemsOverrideChanged((IList)e.OldValue, (IList)e.NewValue)));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(CheckComboBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private static readonly DependencyPropertyKey TextPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Text), typeof(string), typeof(CheckComboBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty TextProperty = TextPropertyKey.DependencyProperty;

        public static readonly RoutedEvent ItemSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ItemSelectionChanged), RoutingStrategy.Bubble, typeof(ItemSelectionChangedEventHandler), typeof(CheckComboBox));

        private readonly IList ownSelectedItems = new List<object>();
        private bool updatingChecks;

        static CheckComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckComboBox), new FrameworkPropertyMetadata(typeof(CheckComboBox)));
        }

        public event ItemSelectionChangedEventHandler ItemSelectionChanged
        {
            add => this.AddHandler(ItemSelectionChangedEvent, value);
            remove => this.RemoveHandler(ItemSelectionChangedEvent, value);
        }

        /// <summary>
        /// The caller's list that ticking and unticking items fills.
        /// </summary>
        public IList SelectedItemsOverride
        {
            get => (IList)this.GetValue(SelectedItemsOverrideProperty);
            set => this.SetValue(SelectedItemsOverrideProperty, value);
        }

        public IList SelectedItems => this.SelectedItemsOverride ?? this.ownSelectedItems;

        public bool IsDropDownOpen
        {
            get => (bool)this.GetValue(IsDropDownOpenProperty);
            set => this.SetValue(IsDropDownOpenProperty, value);
        }

        /// <summary>
        /// The selected items' labels joined by ", ".
        /// </summary>
        public string Text => (string)this.GetValue(TextProperty);

        protected override DependencyObject GetContainerForItemOverride() => new CheckBox();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is CheckBox;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var box = (CheckBox)element;
            box.IsChecked = this.SelectedItems.Contains(item);
            box.Checked += this.OnContainerCheckedChanged;
            box.Unchecked += this.OnContainerCheckedChanged;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var box = (CheckBox)element;
            box.Checked -= this.OnContainerCheckedChanged;
            box.Unchecked -= this.OnContainerCheckedChanged;
            base.ClearContainerForItemOverride(element, item);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            this.UpdateText();
        }

        private void OnContainerCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (this.updatingChecks)
                return;

            var item = this.ItemContainerGenerator.ItemFromContainer((DependencyObject)sender);
            var isSelected = ((CheckBox)sender).IsChecked == true;
            if (isSelected && !this.SelectedItems.Contains(item))
                this.SelectedItems.Add(item);
            else if (!isSelected)
                this.SelectedItems.Remove(item);

            this.UpdateText();
            this.RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, isSelected));
        }

        private void OnSelectedItemsOverrideChanged(IList oldList, IList newList)
        {
            if (oldList is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= this.OnSelectedItemsCollectionChanged;
            if (newList is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += this.OnSelectedItemsCollectionChanged;

            this.UpdateChecks();
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => this.UpdateChecks();

        /// <summary>
        /// Ticks the boxes of the items the selected list holds (after the list changed from outside).
        /// </summary>
        private void UpdateChecks()
        {
            this.updatingChecks = true;
            foreach (var item in this.Items)
            {
                if (this.ItemContainerGenerator.ContainerFromItem(item) is CheckBox box)
                    box.IsChecked = this.SelectedItems.Contains(item);
            }
            this.updatingChecks = false;
            this.UpdateText();
        }

        private void UpdateText()
        {
            var labels = this.Items.Cast<object>().Where(this.SelectedItems.Contains).Select(this.LabelOf);
            this.SetValue(TextPropertyKey, string.Join(", ", labels));
        }

        private string LabelOf(object item)
        {
            var value = item;
            if (!string.IsNullOrEmpty(this.DisplayMemberPath))
            {
                foreach (var name in this.DisplayMemberPath.Split('.'))
                    value = value?.GetType().GetProperty(name)?.GetValue(value);
            }
            return value?.ToString();
        }
    }
}
