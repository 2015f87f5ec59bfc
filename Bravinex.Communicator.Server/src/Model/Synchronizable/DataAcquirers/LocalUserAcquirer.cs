using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.Synchronizable.DataAcquirers
{
    /// <summary>
    /// The messenger's own users: they live in its database already, so loading reads them back
    /// with their images and groups.
    /// </summary>
    public class LocalUserAcquirer : DataAcquirer<EFUser>
    {
        public LocalUserAcquirer(LocalUserAcquirerParameters parameters) : base(parameters)
        {
        }

        public override List<EFUser> LoadData(int? limit = null)
        {
            using (var repo = new EFUserRepository())
            {
                var users = repo.ItemsWithImagesAndGroups.AsNoTracking().OfType<EFLocalUser>().OrderBy(u => u.Name);
                return (limit.HasValue ? users.Take(limit.Value) : users).ToList<EFUser>();
            }
        }

        /// <summary>
        /// Nothing to write back: the users are already the database's.
        /// </summary>
        public override bool SaveData(List<EFUser> list)
        {
            return false;
        }
    }
}
