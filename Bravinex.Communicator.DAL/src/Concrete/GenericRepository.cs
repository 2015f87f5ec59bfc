/*
 * Offers generic query and change methods over one entity set of a MessengerContext. The
 * constructor captures the context and its DbSet for TEntity. Get builds a query from an optional
 * filter, comma-separated include paths and an optional ordering, then runs it. Insert, Delete and
 * Update only stage changes and never call SaveChanges, so the caller must save through the same
 * context.
 */
namespace Bravinex.Communicator.DAL.Concrete
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;

    public class GenericRepository<TEntity> where TEntity : class
    {
        internal MessengerContext context;

        internal DbSet<TEntity> dbSet;

        public GenericRepository(MessengerContext context)
        {
            this.context = context;
            this.dbSet = context.Set<TEntity>();
        }

        public virtual DbSet<TEntity> Set => this.dbSet;

        public virtual IEnumerable<TEntity> Get(
                                                   Expression<Func<TEntity, bool>> filter = null,
                                            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
                                            string includeProperties = "")
        {
            IQueryable<TEntity> query = this.dbSet;

            if (filter != null)
            {
                query = query.Where(filter);
            }

            // With RemoveEmptyEntries, the default empty string yields no includes,
            // "Author,Images" yields two Include calls, and stray commas are skipped.
            foreach (var includeProperty in
                includeProperties.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                query = query.Include(includeProperty);
            }

            // Ordering is applied after the filter and includes; without it, rows come back in
            // whatever order the database returns them.
            if (orderBy != null)
            {
                return orderBy(query).ToList();
            }

            return query.ToList();
        }

        /// <summary>
        /// Find checks entities the context already tracks before querying and returns null when
        /// nothing matches.
        /// </summary>
        public virtual TEntity GetByID(object id)
        {
            return this.dbSet.Find(id);
        }

        public virtual void Insert(TEntity entity)
        {
            this.dbSet.Add(entity);
        }

        public virtual void Delete(object id)
        {
            var entityToDelete = this.dbSet.Find(id);
            this.Delete(entityToDelete);
        }

        public virtual void Delete(TEntity entityToDelete)
        {
            // A detached entity has to be attached first, because Remove works only on entities
            // the context tracks.
            if (this.context.Entry(entityToDelete).State == EntityState.Detached)
            {
                this.dbSet.Attach(entityToDelete);
            }
            this.dbSet.Remove(entityToDelete);
        }

        public virtual void Update(TEntity entityToUpdate)
        {
            // Attaching and then setting Modified makes the next save update every column of the
            // entity.
            this.dbSet.Attach(entityToUpdate);
            this.context.Entry(entityToUpdate).State = EntityState.Modified;
        }
    }
}
