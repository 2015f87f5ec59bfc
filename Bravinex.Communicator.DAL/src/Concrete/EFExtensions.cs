using System.Data.Entity;
using System.Linq;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;

namespace Bravinex.Communicator.DAL.Concrete
{
    /// <summary>
    /// Provides query extensions for common entity framework needs and/or operations.
    /// </summary>
    public static class EFExtensions
    {
        /// <summary>
        /// Apply default order on <see cref="EFUser"/>.
        /// </summary>
        /// <param name="q">The query to apply the filter on.</param>
        /// <returns>Sorted by <see cref="EFUser.DisplayName"/></returns>
        public static IOrderedQueryable<EFUser> DefaultOrder(this IQueryable<EFUser> q)
        {
            // Returns the ordered type so callers can chain ThenBy, and paging with Skip needs an
            // ordered query in Entity Framework.
            return q.OrderBy(u => u.DisplayName);
        }
        /// <summary>
        /// Include user references into query.
        /// </summary>
        /// <param name="q">Database set to query.</param>
        /// <returns>The joined query.</returns>
        public static IQueryable<EFUser> IncludeImageOUAndGroup(this DbSet<EFUser> q)
        {
            // Takes the DbSet itself, so these includes must come first, before any Where or
            // ordering is applied.
            return q.
                Include(u => u.AccountImage).
                Include(u => u.OrganizationalUnit).
                Include(u => u.UserGroups);
        }
        /// <summary>
        /// Include groups into query.
        /// </summary>
        /// <param name="q">Database set to query.</param>
        /// <returns>The joined query.</returns>
        public static IQueryable<EFUser> IncludeGroups(this DbSet<EFUser> q)
        {
            return q.
                Include(u => u.UserGroups);
        }
        /// <summary>
        /// Applies filter on assigned groups.
        /// </summary>
        /// <param name="q">Query object</param>
        /// <param name="groupId">Group id to search for.</param>
        /// <returns>The filtered query.</returns>
        public static IQueryable<EFUser> WhereGroupId(this IQueryable<EFUser> q, System.Guid groupId)
        {
            // Keeps users belonging to at least one group with this id; users with no groups never
            // match.
            return q.Where(u => u.UserGroups.Any(g => g.Id == groupId));
        }
        /// <summary>
        /// Makes query pagable and returns the part of it for specified page.
        /// </summary>
        /// <typeparam name="T">Type of queryable collection.</typeparam>
        /// <param name="q">Query to apply the filter on.</param>
        /// <param name="page">Page to return.</param>
        /// <param name="itemsPerPage">Items per page count limit.</param>
        /// <returns>Filtered and pagable collection.</returns>
        public static IQueryable<T> Page<T>(this IQueryable<T> q, int page, int itemsPerPage) where T : class
        {
            // Pages are 1-based: page 3 with 20 per page skips 40 and takes 20. Page 0 gives a
            // negative skip, and the source query must be ordered before Skip.
            return q.Skip((page - 1) * itemsPerPage).Take(itemsPerPage);
        }
        /// <summary>
        /// Makes query pagable and returns the part of it for specified page.
        /// </summary>
        /// <typeparam name="T">Type of queryable collection.</typeparam>
        /// <param name="q">Query to apply the filter on.</param>
        /// <param name="pagination">Paging info.</param>
        /// <returns>Filtered and pagable collection.</returns>
        public static IQueryable<T> Page<T>(this IQueryable<T> q, PagingInfo pagination) where T : class
        {
            // Reads CurrentPage and ItemsPerPage from the paging info; a null paging info throws
            // here.
            return q.Page(pagination.CurrentPage, pagination.ItemsPerPage);
        }
        /// <summary>
        /// Makes query pagable and returns the part of it for specified page.
        /// </summary>
        /// <typeparam name="T">Type of collection inside queryable collection.</typeparam>
        /// <param name="q">Query to apply the filter on.</param>
        /// <param name="pagination">Paging info.</param>
        /// <returns>Filtered and pagable collection.</returns>
        public static Paged<System.Collections.Generic.List<T>> AsPaged<T>(this IQueryable<T> q, PagingInfo pagination) where T : class
        {
            // The count below runs on the full query, not the paged one.
            var result = q.Page(pagination);
            // TotalItems therefore holds the full row count, e.g. 45 for 45 rows at 20 per
            // page. The paging info passed in is changed in place.
            pagination.TotalItems = q.Count();
            // Executes the query a second time to materialise the page.
            return new Paged<System.Collections.Generic.List<T>>(result.ToList(), pagination);
        }
    }
}
