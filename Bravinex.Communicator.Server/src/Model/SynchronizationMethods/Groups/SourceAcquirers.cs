using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Server.Service;
using Bravinex.Communicator.Server.Service.ITManager;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Server.Model.SynchronizationMethods.Groups
{
    /// <summary>
    /// The groups of a Windows domain below the source's LDAP path.
    /// </summary>
    public class DomainGroupAcquirer : DataAcquirer<EFUserGroup>
    {
        private readonly DomainUserAcquirerParameters parameters;

        public DomainGroupAcquirer(DomainUserAcquirerParameters parameters) : base(parameters)
        {
            this.parameters = parameters;
        }

        public override List<EFUserGroup> LoadData(int? limit = null)
        {
            return new ADService(parameters.UserCountainerPath, parameters.UserName, parameters.Password).GetGroups();
        }

        public override bool SaveData(List<EFUserGroup> list)
        {
            return false;
        }
    }

    /// <summary>
    /// The organisational units of a Windows domain below the source's LDAP path.
    /// </summary>
    public class DomainOrganizationalUnitAcquirer : DataAcquirer<EFOrganizationalUnit>
    {
        private readonly DomainUserAcquirerParameters parameters;

        public DomainOrganizationalUnitAcquirer(DomainUserAcquirerParameters parameters) : base(parameters)
        {
            this.parameters = parameters;
        }

        public override List<EFOrganizationalUnit> LoadData(int? limit = null)
        {
            return new ADService(parameters.UserCountainerPath, parameters.UserName, parameters.Password).GetOrganizationalUnits();
        }

        public override bool SaveData(List<EFOrganizationalUnit> list)
        {
            return false;
        }
    }

    /// <summary>
    /// The groups of an ITManager database.
    /// </summary>
    public class ITMGroupAcquirer : DataAcquirer<EFUserGroup>
    {
        private readonly ITMUserAcquirerParameters parameters;

        public ITMGroupAcquirer(ITMUserAcquirerParameters parameters) : base(parameters)
        {
            this.parameters = parameters;
        }

        public override List<EFUserGroup> LoadData(int? limit = null)
        {
            using (var downloader = new ITMDataDownloader(parameters.ToConnectionString()))
            {
                return downloader.GetGroups().ToList();
            }
        }

        public override bool SaveData(List<EFUserGroup> list)
        {
            return false;
        }
    }

    /// <summary>
    /// The organisational units of an ITManager database.
    /// </summary>
    public class ITMOrganizationalUnitAcquirer : DataAcquirer<EFOrganizationalUnit>
    {
        private readonly ITMUserAcquirerParameters parameters;

        public ITMOrganizationalUnitAcquirer(ITMUserAcquirerParameters parameters) : base(parameters)
        {
            this.parameters = parameters;
        }

        public override List<EFOrganizationalUnit> LoadData(int? limit = null)
        {
            using (var downloader = new ITMDataDownloader(parameters.ToConnectionString()))
            {
                return downloader.GetOrganizationalUnits().ToList();
            }
        }

        public override bool SaveData(List<EFOrganizationalUnit> list)
        {
            return false;
        }
    }
}
