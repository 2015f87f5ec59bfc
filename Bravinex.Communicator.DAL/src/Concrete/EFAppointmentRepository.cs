using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.DAL.Abstract;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class EFAppointmentRepository : BaseRepository, IBaseRepository<EFAppointment>
    {
        #region Properties
        /// <summary>
        /// Zwraca kolecję obiektów w bazie.
        /// </summary>
        public IQueryable<EFAppointment> Items
        {
            get { return context.Appointments; }
        }

        #endregion

        #region Public

        /// <summary>
        /// Dodaje obiekt do bazy.
        /// </summary>
        /// <param name="item">Obiekt do dodania.</param>
        public void Add(EFAppointment item)
        {
            context.Appointments.Add(item);
        }

        /// <summary>
        /// Zapisuje lub aktualizuje listę obiektów.
        /// </summary>
        /// <param name="items">Obiekty do zapisania.</param>
        public void AddOrUpdate(List<EFAppointment> items)
        {
            context.Appointments.AddOrUpdate(items.ToArray());
        }

        /// <summary>
        /// Zwraca obiekt dla zadanego Id.
        /// </summary>
        /// <param name="Id">ID szukanego obiektu.</param>
        /// <returns>Obiekt dla zadanego Id.</returns>
        public EFAppointment GetById(int Id)
        {
            // Participants are loaded eagerly so callers can read them after the context is
            // disposed.
            return context.Appointments.Include(a => a.Participants).FirstOrDefault(p => p.Id == Id);
        }

        public List<EFAppointment> GetByCycleId(int cycleId)
        {
            // Returns an empty list when no appointment belongs to the cycle.
            return context.Appointments.Include(a => a.Participants).Where(p => p.CycleId == cycleId).ToList();
        }

        /// <summary>
        /// Usuwa z bazy obiek o wskazanym id.
        /// </summary>
        /// <param name="id">ID obiektu do usunięcia.</param>
        public void Remove(int id)
        {
            // Throws NullReferenceException on the next line when no appointment has this id.
            var item = context.Appointments.Find(id);
            // Clearing the cycle link before deleting means the cycle row itself is left
            // untouched.
            item.CycleId = null;
            context.Appointments.Remove(item);
        }

        /// <summary>
        /// Usuwa z bazy wskazany obiekt.
        /// </summary>
        /// <param name="item">Obiekt do usunięcia.</param>
        public void Remove(EFAppointment item)
        {
            // A detached appointment must be attached before it can be marked for deletion.
            if (context.Entry(item).State == EntityState.Detached)
                context.Appointments.Attach(item);

            context.Appointments.Remove(item);
        }

        public void RemoveParticipant(EFAppointmentParticipant item)
        {
            // Same rule as for appointments: the participant must be tracked before Remove.
            if (context.Entry(item).State == EntityState.Detached)
                context.AppointmentParticipants.Attach(item);

            context.AppointmentParticipants.Remove(item);
        }

        /// <summary>
        /// Konwertuje zestaw obiektów w bazie do list.
        /// </summary>
        /// <returns>Lista obiektów typu w bazie.</returns>
        public List<EFAppointment> ToList()
        {
            return context.Appointments.ToList();
        }

        /// <summary>
        ///  Zmienia stan wskazanegoo obiektu na modiffied.
        /// </summary>
        /// <param name="item">Obiekt do zmiany stanu.</param>
        public void Update(EFAppointment item)
        {
            context.Appointments.Attach(item);
            // Only the appointment itself is marked modified; participant changes are not saved by
            // this call.
            context.Entry(item).State = System.Data.Entity.EntityState.Modified;
        }

        /// <summary>
        /// Matches appointments the user authored or is invited to. Both date bounds are inclusive;
        /// for example, From 1 March and To 31 March include an appointment starting exactly on 31
        /// March at midnight.
        /// </summary>
        public IEnumerable<EFAppointment> WhereParticipant(string authorId, CalendarFilterDTO filter)
        {
            // Results are not tracked, so editing them and calling SaveChanges has no effect. The
            // query runs lazily on enumeration, which must happen before Dispose.
            return context.Appointments.Include(a => a.Participants).AsNoTracking()
                                        .Where(a => (a.AuthorId == authorId || a.Participants.Any(p => p.InvitedUserId == authorId))
                                            && (a.StartDate >= filter.From && a.StartDate <= filter.To));
        }

        /// <summary>
        /// Also returns appointments from other calendars when the calendar owner is invited to
        /// them. Results are tracked and the query is lazy.
        /// </summary>
        public IEnumerable<EFAppointment> FromCalendar(int calendarId, string calendarOwnerId, CalendarFilterDTO filter)
        {
               return context.Appointments.Include(a => a.Participants)
                                        .Where(a => a.StartDate >= filter.From && a.StartDate <= filter.To &&
                                            (a.CalendarId == calendarId || a.Participants.Any(p => p.InvitedUserId == calendarOwnerId)));
        }

        #endregion
    }
}
