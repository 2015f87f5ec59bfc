using System;

namespace Bravinex.Conferencing.Common
{
    /// <summary>
    /// Carries the item an event is about.
    /// </summary>
    public class ItemsEventArgs<T> : EventArgs
    {
        public ItemsEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; private set; }
    }
}
