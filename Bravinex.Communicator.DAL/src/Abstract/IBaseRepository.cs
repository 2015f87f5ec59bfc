/*
 * Declares a generic repository contract: queryable items, lookup by integer id, and add, update
 * and remove operations.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Entity;

namespace Bravinex.Communicator.DAL.Abstract
{
    public interface IBaseRepository<T>
    {
        IQueryable<T> Items { get; }
        List<T> ToList();
        T GetById(int Id);
        void Add(T item);
        /// <summary>
        /// Takes a whole list at once, unlike the single-item methods.
        /// </summary>
        void AddOrUpdate(List<T> items);
        void Remove(T item);
        void Update(T item);
    }
}
