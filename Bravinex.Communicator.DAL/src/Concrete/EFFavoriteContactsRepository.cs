using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.DAL.Abstract;

namespace Bravinex.Communicator.DAL.Concrete
{
    /// <summary>
    /// Implementation of repository functionality for favorite contact.
    /// </summary>
    public class EFFavoriteContactsRepository : BaseRepository, IBaseRepository<EFFavoriteContacts>
    {
        public IQueryable<EFFavoriteContacts> Items
        {
            // Exposes the set without includes, so ContactList is not eager loaded through this
            // property.
            get { return context.UsersContacts; }
        }

        /// <summary>
        /// Retrieve all favorite contacts.
        /// </summary>
        /// <returns>The collection of available favorite contacts.</returns>
        public List<EFFavoriteContacts> ToList()
        {
            // Loads every owner's contact list in one query.
            return context.UsersContacts
                .Include(c => c.ContactList)
                .ToList();
        }

        /// <summary>
        /// Retrieve user favorite contact by its id.
        /// </summary>
        /// <param name="Id">Favorite contact id.</param>
        /// <returns>The matching instance.</returns>
        public EFFavoriteContacts GetById(int Id)
        {
            // First throws when no row has this id, unlike a FirstOrDefault lookup.
            return context.UsersContacts.First(u => u.FavoriteContactsId == Id);
        }

        /// <summary>
        /// Retrieve user favorite contacts by owner's id.
        /// </summary>
        /// <param name="ownerId">Owner id.</param>
        /// <returns>The matching instance.</returns>
        public EFFavoriteContacts GetByOwner(string ownerId)
        {
            // Throws when the owner has no favourites row.
            return context.UsersContacts
                .Include(c => c.ContactList)
                .First(u => u.Owner_UserId == ownerId);
        }
        /// <summary>
        /// Store new user favorite contact.
        /// </summary>
        /// <param name="item">User favorite contact to store.</param>
        public void Add(EFFavoriteContacts item)
        {
            // The owner is attached as an existing user so that adding the favourites row does not
            // insert the user again; attaching an owner already tracked in this context throws.
            context.Users.Attach(item.Owner);
            context.UsersContacts.Add(item);
            context.SaveChanges();
        }
        /// <summary>
        /// Remove user favorite contact.
        /// </summary>
        /// <param name="item">User favorite contact to remove.</param>
        public void Remove(EFFavoriteContacts item)
        {
            // Attaching first lets a detached instance be removed; Remove requires a tracked
            // entity.
            context.UsersContacts.Attach(item);
            context.UsersContacts.Remove(item);
            context.SaveChanges();
        }
        /// <summary>
        /// Update existing user favorite contact.
        /// </summary>
        /// <param name="item">User favorite contact to update.</param>
        public void Update(EFFavoriteContacts item)
        {
            context.UsersContacts.Attach(item);
            // Marking the whole entity modified writes every scalar column, not just the changed
            // ones.
            context.Entry(item).State = EntityState.Modified;
            context.SaveChanges();
        }


        /// <summary>
        /// Add new or update existing ones.
        /// </summary>
        /// <param name="items">User favorite contacts to be stored.</param>
        public void AddOrUpdate(List<EFFavoriteContacts> items)
        {
            // With a null list nothing is staged, but SaveChanges still commits any other pending
            // changes in the context.
            if (items != null)
                context.UsersContacts.AddOrUpdate(items.ToArray());
            context.SaveChanges();
        }

        /// <summary>
        /// Retrive all contacts of user.
        /// </summary>
        /// <param name="userId">Owner id.</param>
        /// <returns>List of contact.</returns>
        public List<EFContact> GetContactsByOwner(string userId)
        {
            // Fallback used only when the table is empty.
            EFFavoriteContacts result = new EFFavoriteContacts();
            // This checks that any row exists, not one for this user; a missing owner yields null.
            if (context.UsersContacts.Any())
            {
                result = context.UsersContacts
                    .Include(c => c.ContactList)
                    .FirstOrDefault(c => c.Owner_UserId == userId);
            }
            return result == null ? new List<EFContact>() : result.ContactList.ToList();
        }

        /// <summary>
        /// Updates contacts for users
        /// </summary>
        /// <param name="userId">User id.</param>
        /// <param name="contacts">contacts to set</param>
        public void UpdateContactForUser(string userId, List<EFContact> contacts)
        {

            try
            {
                // Owner and ContactList are loaded so the old contacts can be deleted below; the
                // result is null when the user has no row.
                EFFavoriteContacts contact = context.UsersContacts
                    .Include(c => c.Owner)
                    .Include(u => u.ContactList)
                    .FirstOrDefault(c => c.Owner != null && c.Owner.UserId == userId);

                if (contacts != null)
                {
                    foreach (EFContact u in contacts)
                    {
                        try
                        {
                            // Each referenced user is attached so saving links existing users
                            // rather than inserting new ones; failures such as an already tracked
                            // user are ignored.
                            context.Users.Attach(u.MyContact);
                        }
                        catch
                        {
                        }
                    }
                }

                // Old contact rows are deleted, not just unlinked, before the list is replaced.
                if (contact.ContactList != null && contact.ContactList.Any())
                    contact.ContactList.ToList().ForEach(c => context.Contacts.Remove(c));

                // Clear runs before the reassignment so the removed contacts are also dropped from
                // the tracked collection.
                contact.ContactList.Clear();
                contact.ContactList = contacts;

                // Any exception in the whole update, including a missing favourites row, is
                // passed to the caller and nothing is saved.
                context.SaveChanges();
            }
            catch
            {
                throw;
            }

        }
    }
}
