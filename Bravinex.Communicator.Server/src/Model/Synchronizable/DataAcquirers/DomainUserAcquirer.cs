using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Server.Service;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.Synchronizable.DataAcquirers
{
    /// <summary>
    /// The users of a Windows domain below the source's LDAP path, as domain users, with the groups
    /// among Groups that they belong to.
    /// </summary>
    public class DomainUserAcquirer : DataAcquirer<EFUser>
    {
        private readonly DomainUserAcquirerParameters parameters;

        public DomainUserAcquirer(DomainUserAcquirerParameters parameters) : base(parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// The known groups, to map each user's memberships to.
        /// </summary>
        public List<EFUserGroup> Groups { get; set; }

        public override List<EFUser> LoadData(int? limit = null)
        {
            var users = new ADService(parameters.UserCountainerPath, parameters.UserName, parameters.Password).GetUsers("", Groups);
            return limit.HasValue ? users.Take(limit.Value).ToList() : users;
        }

        public override bool SaveData(List<EFUser> list)
        {
            return false;
        }
    }
}
