/*
 * Keeps items keyed by their own Id in a concurrent dictionary, so each Id is stored at most once.
 * Add and Remove also run under one shared lock, while lookups and enumeration read the dictionary
 * without taking it.
 */
using System.Collections.Generic;
using System.Linq;
using Bravinex.Communicator.Shared.Abstract;
using System.Collections.Concurrent;

namespace Bravinex.Communicator.Shared.Tools
{
	public class ConcurrentList<TID, T> where TID : System.IComparable where T : IIdentifiable<TID>
	{
		ConcurrentDictionary<TID, T> items;
		private readonly object itemsLocker = new object();

		public ConcurrentList ()
		{
			items = new ConcurrentDictionary<TID, T> ();
		}

		/// <summary>
		/// Returns false when an item with the same Id is already present, and the existing item is
		/// kept.
		/// </summary>
		public bool Add(T member)
		{
			lock (itemsLocker) {
				if (items.TryAdd (member.Id, member))
					return true;						
			}
			return false;
		}
		public bool Remove (T member)
		{
			lock (itemsLocker) {
				if (member != null) {
					T tmp = default(T);				
					if(items.TryRemove(member.Id, out tmp))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Looks the item up first; an unknown id yields default(T), and Remove returns false for a
		/// null item.
		/// </summary>
		public bool RemoveById(TID id)
		{
			T member = GetById (id);
			return Remove (member);
		}
		public T GetById(TID id)
		{
			T member;
			if (items.TryGetValue (id, out member))
				return member;
			return default(T);
		}
		public bool HasItem(TID id)
		{
			return items.ContainsKey (id);
		}
		/// <summary>
		/// Returns a snapshot of the values taken at the time of the call.
		/// </summary>
		public System.Collections.Generic.ICollection<T> Items 
		{
			get { return this.items.Values; }
		}

		public System.Collections.Generic.IEnumerable<T> GetItemsWithout(T member) 
		{
			return this.Items.Except (new []{ member });
		}
	}

}
