using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.DAL.Concrete;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.Users
{
    /// <summary>
    /// Each user's favourite contacts, with the group the user files each of them under.
    /// </summary>
    public class FavoriteContactsManager
    {
        public List<EFContact> GetFavoriteContacts(string userId)
        {
            using (var repo = new EFFavoriteContactsRepository())
            {
                return repo.GetContactsByOwner(userId);
            }
        }

        /// <summary>
        /// Replaces the user's favourites with the given contacts (contact id to group name).
        /// </summary>
        public void UpdateFavoriteContacts(string userId, Dictionary<string, string> contactGroupPair)
        {
            using (var repo = new EFFavoriteContactsRepository())
            {
                repo.UpdateContactForUser(userId, contactGroupPair.Select(pair => new EFContact
                {
                    MyContact = new EFUser { UserId = pair.Key },
                    MyContact_UserId = pair.Key,
                    CustomGroup = pair.Value,
                }).ToList());
            }
        }
    }
}
