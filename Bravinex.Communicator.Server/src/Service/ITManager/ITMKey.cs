using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// A licence key (ast.LicenseKey). Nothing reads it yet, so only its key is mapped.
    /// </summary>
    [Table(Name = "ast.LicenseKey")]
    public class ITMKey
    {
        [Column(Name = "LicenseKey_id", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
