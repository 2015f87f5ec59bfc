/*
 * Holds one page of items together with the paging information describing it.
 */
using System.Collections.Generic;

namespace Bravinex.Communicator.Shared.Models
{
    public class PagedList<T>
    {
        public List<T> Items { get; set; }


        public PagingInfo Pagination { get; set; }

        public PagedList(PagingInfo pagination)
        {
            this.Items = new List<T>();
            this.Pagination = pagination;
        }

        /// <summary>
        /// Chains to the first constructor, then replaces its empty list with the given one, which
        /// may be null.
        /// </summary>
        public PagedList(List<T> items, PagingInfo pagination) : this(pagination)
        {
            this.Items = items;
        }
    }
}
