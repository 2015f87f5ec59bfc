/*
 * Exposes calendar permission rows through the context inherited from BaseRepository. Adds,
 * upserts, removals and updates are only staged on that context, and nothing here saves them, so
 * they reach the database when the context is saved elsewhere.
 */
using Bravinex.Communicator.Common.DBEntities;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class EFCalendarPermissionRepository : BaseRepository, Abstract.IBaseRepository<EFCalendarPermission>
    {
        public IQueryable<EFCalendarPermission> Items { get { return context.CalendarsPermissions; } }

        public void Add(EFCalendarPermission item)
        {
            context.CalendarsPermissions.Add(item);
        }

        public EFCalendarPermission GetByCalendarId(int calendarId)
        {
            // Returns the first permission for the calendar, or null when there is none; a
            // calendar with several permissions yields just one of them.
            return context.CalendarsPermissions.FirstOrDefault(c => c.CalendarId == calendarId);
        }

        public void AddOrUpdate(System.Collections.Generic.List<EFCalendarPermission> items)
        {
            context.CalendarsPermissions.AddOrUpdate(items.ToArray());
        }

        public EFCalendarPermission GetById(int Id)
        {
            // Find checks entities the context already tracks before querying, and returns null
            // when the key is absent.
            return context.CalendarsPermissions.Find(Id);
        }

        public void Remove(EFCalendarPermission item)
        {
            // Remove needs a tracked entity, so a detached item is attached first.
            if (context.Entry(item).State == EntityState.Detached) context.CalendarsPermissions.Attach(item);
            context.CalendarsPermissions.Remove(item);
        }

        public System.Collections.Generic.List<EFCalendarPermission> ToList()
        {
            return context.CalendarsPermissions.ToList();
        }

        public void Update(EFCalendarPermission item)
        {
            context.CalendarsPermissions.Attach(item);
            context.Entry(item).State = EntityState.Modified;
        }
    }
}
