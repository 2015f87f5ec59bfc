using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// A helpdesk operator (HELPDESK_OPERATOR): the user resource (ITMResource.Id) who may record
    /// helpdesk tickets.
    /// </summary>
    [Table(Name = "HELPDESK_OPERATOR")]
    public class ITMHelpdeskOperator
    {
        [Column(Name = "user_id", IsPrimaryKey = true)]
        public int UserId { get; set; }
    }
}
