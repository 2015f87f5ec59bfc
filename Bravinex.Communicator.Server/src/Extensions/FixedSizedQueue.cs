/*
 * A concurrent queue capped at Size items: each Enqueue adds the item, then drops the oldest items
 * under a lock until the count is back within Size.
 */
using System.Collections.Concurrent;

namespace Bravinex.Communicator.Server.Extensions
{
    public class FixedSizedQueue<T> : ConcurrentQueue<T>
    {
        public int Size { get; private set; }
        private readonly object syncObject = new object();

        public FixedSizedQueue(int size)
        {
            Size = size;
        }

        /// <summary>
        /// This hides rather than overrides the base Enqueue, so calls made through a
        /// ConcurrentQueue&lt;T&gt; reference skip the trimming.
        /// </summary>
        public new void Enqueue(T obj)
        {
            base.Enqueue(obj);
            lock (syncObject)
            {
                // With Size 3, adding a fourth item dequeues the first one added.
                while (base.Count > Size)
                {
                    T outObj;
                    base.TryDequeue(out outObj);
                }
            }
        }
    }
}
