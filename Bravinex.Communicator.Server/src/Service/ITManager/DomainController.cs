using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// A domain controller ITManager reads users, groups and units from (ast.DomainController);
    /// its Id is what ITMDataDownloader's domainControllerId filters compare with.
    /// </summary>
    [Table(Name = "ast.DomainController")]
    public class DomainController
    {
        [Column(Name = "DomainController_id", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
