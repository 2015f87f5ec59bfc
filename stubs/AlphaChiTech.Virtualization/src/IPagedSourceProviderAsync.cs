// Stand-in for AlphaChiTech.Virtualization's paged source contract: what a PaginationManager asks
// its source for (the item count, pages of items, placeholders for items not loaded yet).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlphaChiTech.Virtualization
{
    public interface IPagedSourceProviderAsync<T>
    {
        Task<int> GetCountAsync();

        /// <summary>
        /// The count items from pageoffset on (fewer at the end of the source).
        /// </summary>
        Task<PagedSourceItemsPacket<T>> GetItemsAtAsync(int pageoffset, int count, bool usePlaceholder);

        /// <summary>
        /// What the list shows at index (offset within page) until its page is loaded.
        /// </summary>
        T GetPlaceHolder(int index, int page, int offset);

        /// <summary>
        /// The index of an item not in a loaded page, or -1.
        /// </summary>
        int IndexOf(T item);

        /// <summary>
        /// Told the count whenever the collection has (re)read it.
        /// </summary>
        void OnReset(int count);
    }

    public class PagedSourceItemsPacket<T>
    {
        public IEnumerable<T> Items { get; set; }

        public object LoadedAt { get; set; }
    }

    /// <summary>
    /// Chooses the pages a PaginationManager drops. The stand-in takes none (null): it drops the
    /// least recently read page beyond its maximum.
    /// </summary>
    public interface IPageReclaimer<T>
    {
    }

    /// <summary>
    /// Tells whether a loaded page is out of date. The stand-in takes none (null): pages stay
    /// until dropped or the collection reads its count again.
    /// </summary>
    public interface IPageExpiryComparer
    {
    }
}
