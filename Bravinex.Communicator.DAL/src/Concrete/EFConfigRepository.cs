/*
 * Follows the same repository pattern for config entries, but each write method calls SaveChanges.
 * Adds, upserts, removals and updates therefore persist at once instead of waiting on the context.
 */
using Bravinex.Communicator.Common.DBEntities;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class EFConfigRepository : BaseRepository, Abstract.IBaseRepository<EFConfig>
    {
        public IQueryable<EFConfig> Items { get { return context.Config; } }

        public void Add(EFConfig item)
        {
            context.Config.Add(item);
            context.SaveChanges();
        }

        public void AddOrUpdate(System.Collections.Generic.List<EFConfig> items)
        {
            // AddOrUpdate matches each item on its key, inserting rows that are absent and
            // overwriting those that exist, before the save.
            context.Config.AddOrUpdate(items.ToArray());
            context.SaveChanges();
        }

        public EFConfig GetById(int Id)
        {
            return context.Config.FirstOrDefault(c => c.Id == Id);
        }

        public EFConfig GetByName(string Name)
        {
            // Returns the first entry with that name, or null if none matches.
            return context.Config.FirstOrDefault(c => c.Name == Name);
        }

        public void Remove(EFConfig item)
        {
            // Attach is called whatever the entity's state, because Remove rejects detached
            // entities.
            context.Config.Attach(item);
            context.Config.Remove(item);
            context.SaveChanges();
        }

        public System.Collections.Generic.List<EFConfig> ToList()
        {
            return Items.ToList();
        }

        public void Update(EFConfig item)
        {
            context.Config.Attach(item);
            context.Entry(item).State = EntityState.Modified;
            context.SaveChanges();
        }
    }
}
