// Stand-in for the Remote.Linq library (not served): a conditional node.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// test ? ifTrue : ifFalse.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class ConditionalExpression : Expression
    {
        /// <summary>
        /// The condition.
        /// </summary>
        [DataMember(Order = 1)]
        public Expression Test { get; set; }

        /// <summary>
        /// The value when the condition holds.
        /// </summary>
        [DataMember(Order = 2)]
        public Expression IfTrue { get; set; }

        /// <summary>
        /// The value otherwise.
        /// </summary>
        [DataMember(Order = 3)]
        public Expression IfFalse { get; set; }

        /// <summary>
        /// The result type.
        /// </summary>
        [DataMember(Order = 4)]
        public string Type { get; set; }
    }
}
