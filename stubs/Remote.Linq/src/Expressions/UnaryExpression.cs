// Stand-in for the Remote.Linq library (not served): a unary operator node.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// A unary operator: Not, Convert, ConvertChecked, Quote, Negate, ...
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class UnaryExpression : Expression
    {
        /// <summary>
        /// The operator.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Linq.Expressions.ExpressionType NodeType { get; set; }

        /// <summary>
        /// The operand.
        /// </summary>
        [DataMember(Order = 2)]
        public Expression Operand { get; set; }

        /// <summary>
        /// The result type (the target type of a conversion).
        /// </summary>
        [DataMember(Order = 3)]
        public string Type { get; set; }
    }
}
