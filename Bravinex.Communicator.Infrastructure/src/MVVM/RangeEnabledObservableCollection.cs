using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Bravinex.Communicator.Infrastructure.MVVM
{
    /// <summary>
    /// An observable collection that takes a batch of items with a single change notice (a reset),
    /// so a bound list lays itself out once instead of once per item.
    /// </summary>
    public class RangeEnabledObservableCollection<T> : ObservableCollection<T>
    {
        public RangeEnabledObservableCollection()
        {
        }

        public RangeEnabledObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// Appends the items at the end and then raises one Reset.
        /// </summary>
        public void InsertRange(IEnumerable<T> items)
        {
            this.CheckReentrancy();
            foreach (var item in items)
            {
                this.Items.Add(item);
            }

            this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
