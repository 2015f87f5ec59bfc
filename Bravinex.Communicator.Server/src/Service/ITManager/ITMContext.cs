/*
 * LINQ to SQL context over a PostgreSQL connection built from the given connection string. The
 * DataContext base fills each public Table field, giving queryable access to IT manager resources,
 * OUs, relations, domain controllers, keys and helpdesk data.
 */
using System.Data.Linq;
using Bravinex.Communicator.Common.ITManagerHelpdesk;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    public class ITMContext : DataContext
    {
        public Table<ITMResource> Resources;
        public Table<ITMOU> OUs;
        public Table<ResourceRelation> Relations;
        public Table<DomainController> DomainControllers;
        public Table<ITMKey> Keys;
        public Table<ITMHelpdeskProblem> Problems;
        public Table<ITMHelpdeskProblemHistory> ProblemsHistory;
        public Table<ITMHelpdeskCategory> HelpdeskCategories;
        public Table<ITMHelpdeskOperator> HelpdeskOperators;

        public ITMContext(string connection) : base(new ITManagerDatabase.ITMPostgreSqlConnection(connection)) { }
    }
}
