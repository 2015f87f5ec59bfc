using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Server.Service.ITManager;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.Synchronizable.DataAcquirers
{
    /// <summary>
    /// The users of an ITManager database, as ITManager users.
    /// </summary>
    public class ITMUserAcquirer : DataAcquirer<EFUser>
    {
        private readonly ITMUserAcquirerParameters parameters;

        public ITMUserAcquirer(ITMUserAcquirerParameters parameters) : base(parameters)
        {
            this.parameters = parameters;
        }

        public override List<EFUser> LoadData(int? limit = null)
        {
            using (var downloader = new ITMDataDownloader(parameters.ToConnectionString()))
            {
                var users = downloader.GetUsers();
                return (limit.HasValue ? users.Take(limit.Value) : users).ToList();
            }
        }

        public override bool SaveData(List<EFUser> list)
        {
            return false;
        }
    }
}
