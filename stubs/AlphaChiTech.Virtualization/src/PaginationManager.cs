// Stand-in for AlphaChiTech.Virtualization's PaginationManager: keeps the pages of a paged source
// that a VirtualizingObservableCollection has read, loads missing pages through the source's
// GetItemsAtAsync and gives the source's placeholders meanwhile; beyond maxPages pages it drops
// the least recently read one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlphaChiTech.Virtualization
{
    public class PaginationManager<T>
    {
        private readonly Dictionary<int, Page> pages = new Dictionary<int, Page>();
        private readonly HashSet<int> requested = new HashSet<int>();
        private long reads;
        private int generation;

        public PaginationManager(IPagedSourceProviderAsync<T> provider, IPageReclaimer<T> reclaimer = null, IPageExpiryComparer expiryComparer = null, int pageSize = 100, int maxPages = 100)
        {
            this.Provider = provider;
            this.PageSize = pageSize;
            this.MaxPages = maxPages;
        }

        /// <summary>
        /// A page has loaded (raised on the UI thread): the page number and its items.
        /// </summary>
        internal event Action<int, IList<T>> PageLoaded;

        public IPagedSourceProviderAsync<T> Provider { get; }

        public int PageSize { get; }

        public int MaxPages { get; }

        /// <summary>
        /// The item at index if its page is loaded (loaded = true); otherwise the placeholder, and
        /// the page is requested.
        /// </summary>
        internal T GetAt(int index, out bool loaded)
        {
            var page = index / this.PageSize;
            var offset = index % this.PageSize;
            if (this.pages.TryGetValue(page, out var found))
            {
                found.LastRead = ++this.reads;
                loaded = offset < found.Items.Count;
                return loaded ? found.Items[offset] : this.Provider.GetPlaceHolder(index, page, offset);
            }

            this.Request(page);
            loaded = false;
            return this.Provider.GetPlaceHolder(index, page, offset);
        }

        internal int IndexOf(T item)
        {
            foreach (var page in this.pages)
            {
                var offset = page.Value.Items.IndexOf(item);
                if (offset >= 0)
                    return page.Key * this.PageSize + offset;
            }
            return this.Provider.IndexOf(item);
        }

        /// <summary>
        /// Forgets the pages (loads still running are ignored) after the count was read again.
        /// </summary>
        internal void Reset(int count)
        {
            this.generation++;
            this.pages.Clear();
            this.requested.Clear();
            this.Provider.OnReset(count);
        }

        private void Request(int page)
        {
            if (!this.requested.Add(page))
                return;

            var requestGeneration = this.generation;
            this.Provider.GetItemsAtAsync(page * this.PageSize, this.PageSize, true).ContinueWith(t =>
                VirtualizationManager.Instance.RunOnUI(() =>
                {
                    if (requestGeneration != this.generation)
                        return;

                    this.requested.Remove(page);
                    // A failed load is forgotten, so the page is asked for again when next read.
                    if (t.Status != TaskStatus.RanToCompletion)
                        return;

                    var items = (t.Result?.Items ?? Enumerable.Empty<T>()).ToList();
                    this.pages[page] = new Page(items) { LastRead = ++this.reads };
                    if (this.pages.Count > this.MaxPages)
                        this.pages.Remove(this.pages.Where(p => p.Key != page).OrderBy(p => p.Value.LastRead).First().Key);

                    this.PageLoaded?.Invoke(page, items);
                }), TaskScheduler.Default);
        }

        private class Page
        {
            public Page(List<T> items)
            {
                this.Items = items;
            }

            public List<T> Items { get; }

            public long LastRead { get; set; }
        }
    }
}
