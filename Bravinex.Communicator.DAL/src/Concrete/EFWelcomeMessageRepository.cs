/*
 * Reads and writes welcome messages through the inherited Entity Framework context and loads each
 * message's images along with it. Reads return materialized lists or a single message. Each write
 * method calls SaveChanges itself, so every call commits at once. Removal first reloads the
 * message by id, deletes its images one at a time, and then deletes the message.
 */
namespace Bravinex.Communicator.DAL.Concrete
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using System.Linq;

    using Bravinex.Communicator.Common.DBEntities;
    using Bravinex.Communicator.DAL.Abstract;

    public class EFWelcomeMessageRepository : BaseRepository, IBaseRepository<EFWelcomeMessage>
    {
        public IQueryable<EFWelcomeMessage> Items { get { return this.context.WelcomeMessages; } }

        /// <summary>
        /// When onlyActive is true, returns active messages with images, untracked and without
        /// Author loaded; when false, falls back to ToList, which returns every message, tracked,
        /// with both Author and images.
        /// </summary>
        public List<EFWelcomeMessage> GetAll(bool onlyActive)
        {
            if (onlyActive)
            {
                return this.context.WelcomeMessages
                           .AsNoTracking()
                           .Include(s => s.Images)
                           .Where(w => w.IsActive == onlyActive)
                           .ToList();
            }

            return this.ToList();
        }

        public List<EFWelcomeMessage> ToList()
        {
            return this.context.WelcomeMessages.Include(s => s.Author)
                       .Include(s => s.Images)
                       .ToList();
        }

        public EFWelcomeMessage GetById(int Id)
        { 
            return (from m in this.context.WelcomeMessages.Include(s => s.Images)
                    where m.MessageId == Id
                    select m).FirstOrDefault();
        }

        /// <summary>
        /// Attaching the author marks it as an existing user, so adding the message does not also
        /// insert a new user row; the catch block rethrows the exception unchanged.
        /// </summary>
        public void Add(EFWelcomeMessage item)
        {
            try
            {
                this.context.Users.Attach(item.Author);
                this.context.WelcomeMessages.Add(item);
                this.context.SaveChanges();
            }
            catch
            {
                throw;
            }
        }


        public void AddOrUpdate(List<EFWelcomeMessage> items)
        {
            // With no identifier expression, AddOrUpdate matches each item by its entity key and
            // inserts or updates it; one SaveChanges then commits the whole batch.
            context.WelcomeMessages.AddOrUpdate(items.ToArray());
            context.SaveChanges();
        }

        public void Remove(EFWelcomeMessage item)
        {
            var messageObj = GetById(item.MessageId);

            if (messageObj.Images.Any()) {
                // Walks the list backward so that removing an image, which may also drop it from
                // the message's Images collection, does not shift the indexes still to visit; each
                // image is saved on its own.
                for (int i = messageObj.Images.Count - 1; i >= 0; i--) {
                    this.context.Images.Attach(messageObj.Images[i]);
                    this.context.Images.Remove(messageObj.Images[i]);
                    this.context.SaveChanges();
                }
            }

            // The message itself is deleted only after all of its images have been removed and
            // saved.
            this.context.WelcomeMessages.Attach(messageObj);
            this.context.WelcomeMessages.Remove(messageObj);
            this.context.SaveChanges();
        }

        public void Update(EFWelcomeMessage item)
        {
            this.context.WelcomeMessages.Attach(item);

            // Marking the entity Modified makes SaveChanges write every scalar property of item,
            // so callers must pass a fully populated entity, not just the changed fields.
            this.context.Entry(item).State = EntityState.Modified;

            this.context.SaveChanges();
        }
    }
}
