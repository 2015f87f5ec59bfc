using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.DAL.Abstract;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;

namespace Bravinex.Communicator.DAL.Concrete
{
    /// <summary>
    /// Changes are only queued on the context; nothing reaches the database until SaveChanges or
    /// SaveChangesAsync is called.
    /// </summary>
    public class EFAppointmentCycleRepository : BaseRepository, IBaseRepository<EFAppointmentCycle>
    {
        #region Properties
        /// <summary>
        /// Zwraca kolecję obiektów w bazie.
        /// </summary>
        public IQueryable<EFAppointmentCycle> Items
        {
            get { return context.AppointmentCycles; }
        }

        #endregion

        #region Public

        /// <summary>
        /// Dodaje obiekt do bazy.
        /// </summary>
        /// <param name="item">Obiekt do dodania.</param>
        public void Add(EFAppointmentCycle item)
        {
            context.AppointmentCycles.Add(item);
        }

        /// <summary>
        /// Zapisuje lub aktualizuje listę obiektów.
        /// </summary>
        /// <param name="items">Obiekty do zapisania.</param>
        public void AddOrUpdate(List<EFAppointmentCycle> items)
        {
            // AddOrUpdate matches rows by entity key; an empty list does nothing.
            context.AppointmentCycles.AddOrUpdate(items.ToArray());
        }

        /// <summary>
        /// Zwraca obiekt dla zadanego Id.
        /// </summary>
        /// <param name="Id">ID szukanego obiektu.</param>
        /// <returns>Obiekt dla zadanego Id.</returns>
        public EFAppointmentCycle GetById(int Id)
        {
            // Returns null when no cycle has this Id.
            return context.AppointmentCycles.FirstOrDefault(p => p.Id == Id);
        }

        /// <summary>
        /// Usuwa z bazy obiek o wskazanym id.
        /// </summary>
        /// <param name="id">ID obiektu do usunięcia.</param>
        public void Remove(int id)
        {
            // Find checks tracked entities before querying; if no row exists it returns null and
            // Remove then throws ArgumentNullException.
            var item = context.AppointmentCycles.Find(id);
            context.AppointmentCycles.Remove(item);
        }

        /// <summary>
        /// Usuwa z bazy wskazany obiekt.
        /// </summary>
        /// <param name="item">Obiekt do usunięcia.</param>
        public void Remove(EFAppointmentCycle item)
        {
            // A detached object must be attached first, otherwise Remove throws because the
            // context does not track it.
            if (context.Entry(item).State == EntityState.Detached)
            context.AppointmentCycles.Attach(item);

            context.AppointmentCycles.Remove(item);           
        }

        /// <summary>
        /// Konwertuje zestaw obiektów w bazie do list.
        /// </summary>
        /// <returns>Lista obiektów typu w bazie.</returns>
        public List<EFAppointmentCycle> ToList()
        {
            return context.AppointmentCycles.ToList();
        }

        /// <summary>
        ///  Zmienia stan wskazanegoo obiektu na modiffied.
        /// </summary>
        /// <param name="item">Obiekt do zmiany stanu.</param>
        public void Update(EFAppointmentCycle item)
        {
            // Attach throws if another instance with the same key is already tracked by this
            // context.
            context.AppointmentCycles.Attach(item);
            // Marks every property as modified, so all columns are written, including ones the
            // caller left unchanged.
            context.Entry(item).State = System.Data.Entity.EntityState.Modified;
        }

        #endregion
    }
}
