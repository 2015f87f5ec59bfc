// Stand-in for AlphaChiTech.Virtualization's VirtualizingObservableCollection: a read-only list
// for ItemsSource over a PaginationManager. It reads the source's count when made (the list is
// empty until then, then resets), gives each item from its loaded page or a placeholder while the
// page loads, and replaces the placeholders once the page is there. Change notifications are
// raised on the UI thread (VirtualizationManager.RunOnUI).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;

namespace AlphaChiTech.Virtualization
{
    public class VirtualizingObservableCollection<T> : IList, IEnumerable<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly PaginationManager<T> pager;

        /// <summary>
        /// The placeholders handed out, by index, until their page loads.
        /// </summary>
        private readonly Dictionary<int, T> placeholders = new Dictionary<int, T>();

        private int count;

        public VirtualizingObservableCollection(PaginationManager<T> pager)
        {
            this.pager = pager;
            this.pager.PageLoaded += this.OnPageLoaded;
            this.pager.Provider.GetCountAsync().ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                    VirtualizationManager.Instance.RunOnUI(() => this.OnCountRead(t.Result));
            }, TaskScheduler.Default);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => this.count;

        public bool IsReadOnly => true;

        public bool IsFixedSize => true;

        public bool IsSynchronized => false;

        public object SyncRoot => this;

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= this.count)
                    throw new ArgumentOutOfRangeException(nameof(index));

                var item = this.pager.GetAt(index, out var loaded);
                if (!loaded)
                    this.placeholders[index] = item;
                return item;
            }
        }

        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        public int IndexOf(object value)
        {
            if (!(value is T item))
                return -1;

            foreach (var placeholder in this.placeholders)
            {
                if (Equals(placeholder.Value, item))
                    return placeholder.Key;
            }
            return this.pager.IndexOf(item);
        }

        public bool Contains(object value) => this.IndexOf(value) >= 0;

        public void CopyTo(Array array, int index)
        {
            for (var i = 0; i < this.count; i++)
                array.SetValue(this[i], index + i);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < this.count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        int IList.Add(object value) => throw new NotSupportedException();

        void IList.Clear() => throw new NotSupportedException();

        void IList.Insert(int index, object value) => throw new NotSupportedException();

        void IList.Remove(object value) => throw new NotSupportedException();

        void IList.RemoveAt(int index) => throw new NotSupportedException();

        private void OnCountRead(int newCount)
        {
            this.count = newCount;
            this.placeholders.Clear();
            this.pager.Reset(newCount);
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Count)));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnPageLoaded(int page, IList<T> items)
        {
            for (var offset = 0; offset < items.Count; offset++)
            {
                var index = page * this.pager.PageSize + offset;
                if (index < this.count && this.placeholders.TryGetValue(index, out var placeholder))
                {
                    this.placeholders.Remove(index);
                    this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Replace, items[offset], placeholder, index));
                }
            }
        }
    }
}
