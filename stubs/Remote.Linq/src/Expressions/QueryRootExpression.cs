// Stand-in for the Remote.Linq library (not served): the query root node.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// The source of a query: "all entities of type ElementType", replaced on the server by the
    /// matching queryable (for Entity Framework, the DbSet).
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class QueryRootExpression : Expression
    {
        /// <summary>
        /// The entity type.
        /// </summary>
        [DataMember(Order = 1)]
        public string ElementType { get; set; }
    }
}
