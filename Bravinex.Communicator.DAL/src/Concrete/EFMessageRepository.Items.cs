using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Bravinex.Communicator.Common.DBEntities;

namespace Bravinex.Communicator.DAL.Concrete
{
    /// <summary>
    /// The collection members of <see cref="EFMessageRepository"/>.
    /// </summary>
    public partial class EFMessageRepository
    {
        /// <summary>
        /// Zwraca kolecję obiektów w bazie.
        /// </summary>
        public IQueryable<EFMessage> Items
        {
            get { return context.Messages; }
        }

        /// <summary>
        /// Konwertuje zestaw obiektów w bazie do list.
        /// </summary>
        public List<EFMessage> ToList()
        {
            return context.Messages.ToList();
        }

        /// <summary>
        /// Marks the message as modified; the caller saves the context.
        /// </summary>
        public void Update(EFMessage item)
        {
            context.Messages.Attach(item);
            context.Entry(item).State = EntityState.Modified;
        }
    }
}
