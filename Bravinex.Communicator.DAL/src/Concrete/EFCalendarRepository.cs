/*
 * Reads calendars and stages changes to them on the inherited context, including the permission
 * rows that give other users access to a calendar. The lookups differ in what they eager-load and
 * whether their results are tracked. Nothing here saves, so staged changes persist only when the
 * context is saved.
 */
using Bravinex.Communicator.Common.DBEntities;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class EFCalendarRepository : BaseRepository, Abstract.IBaseRepository<EFCalendar>
    {
        public IQueryable<EFCalendar> Items { get { return context.Calendars; } }

        public void Add(EFCalendar item)
        {
            context.Calendars.Add(item);
        }

        public EFCalendar GetByOwnerId(string userId)
        {
            // Loads the owner, permissions and appointments of the first calendar the user owns;
            // returns null if the user owns none.
            return context.Calendars.Include(c => c.Owner).Include(c => c.Permissions).Include(c => c.Appointments)
                .FirstOrDefault(c => c.OwnerId == userId);
        }

        public List<EFCalendar> GetAllByOwnerId(string userId)
        {
            // Collects calendars the user owns or holds a permission on. AsNoTracking means the
            // context does not see edits to these objects unless they are passed to Update.
            List<EFCalendar> calendars = context.Calendars.AsNoTracking()
                .Where(c => (c.OwnerId == userId || c.Permissions.Any(p => p.UserId == userId)))
                .Include(c => c.Permissions).ToList();

            return calendars;
        }

        public void AddOrUpdate(System.Collections.Generic.List<EFCalendar> items)
        {
            context.Calendars.AddOrUpdate(items.ToArray());
        }

        public EFCalendar GetById(int Id)
        {
            // Queries rather than calling Find so that Owner and Permissions come loaded;
            // appointments are not loaded.
            return context.Calendars.Include(c => c.Owner).Include(c => c.Permissions)
                .FirstOrDefault(c => c.Id == Id);
        }

        public void Remove(EFCalendar item)
        {
            if (context.Entry(item).State == EntityState.Detached) context.Calendars.Attach(item);
            context.Calendars.Remove(item);
        }

        public System.Collections.Generic.List<EFCalendar> ToList()
        {
            return context.Calendars.ToList();
        }

        public void Update(EFCalendar item)
        {
            context.Calendars.Attach(item);
            // Marking the entity Modified writes every property on save, not only the changed
            // ones.
            context.Entry(item).State = EntityState.Modified;
        }

        public void RemovePermission(EFCalendarPermission item)
        {
            if (context.Entry(item).State == EntityState.Detached) context.CalendarsPermissions.Attach(item);
            context.CalendarsPermissions.Remove(item);
        }
    }
}
