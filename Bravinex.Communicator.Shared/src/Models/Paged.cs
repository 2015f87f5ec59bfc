/*
 * Pairs a single result value with its paging information.
 */
namespace Bravinex.Communicator.Shared.Models
{
	public class Paged<T>
	{
		public T item { get; set; }
		public PagingInfo paging { get; set; }
		public Paged(T item, PagingInfo paging)
		{
			this.item = item;
			this.paging = paging;
		}
	}
}
