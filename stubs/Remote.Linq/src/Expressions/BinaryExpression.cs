// Stand-in for the Remote.Linq library (not served): a binary operator node.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// A binary operator (==, !=, &amp;&amp;, ||, &lt;, &lt;=, &gt;, &gt;=, +, -, *, ...). The
    /// operator method, such as string equality or DateTime comparison, is found again on the
    /// server from the operand types.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class BinaryExpression : Expression
    {
        /// <summary>
        /// The operator.
        /// </summary>
        [DataMember(Order = 1)]
        public System.Linq.Expressions.ExpressionType NodeType { get; set; }

        /// <summary>
        /// The left operand.
        /// </summary>
        [DataMember(Order = 2)]
        public Expression Left { get; set; }

        /// <summary>
        /// The right operand.
        /// </summary>
        [DataMember(Order = 3)]
        public Expression Right { get; set; }

        /// <summary>
        /// True when a lifted comparison gives a nullable bool rather than a bool.
        /// </summary>
        [DataMember(Order = 4)]
        public bool IsLiftedToNull { get; set; }
    }
}
