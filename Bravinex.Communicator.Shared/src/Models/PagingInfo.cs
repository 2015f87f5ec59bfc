/*
 * Describes a page of results and derives the page count from the item total and the page size.
 */
using System;
namespace Bravinex.Communicator.Shared.Models
{
    public class PagingInfo
    {
        public int TotalItemsUnlimited { get; set; }

        public int TotalItems { get; set; }

        public int ItemsPerPage { get; set; }

        public int CurrentPage { get; set;}

        public int TotalPages
        {
            get
            {
                try
                {
                    // Rounds up: 25 items at 10 per page gives 2.5, so 3 pages; an ItemsPerPage of
                    // 0 makes the decimal division throw, which the catch turns into 0.
                    return (int)Math.Ceiling(((decimal)this.TotalItems / (decimal)this.ItemsPerPage));
                }
                catch
                {
                    return 0;
                }
            }
        }
    }
}
