// Stand-in for the Remote.Linq library (not served): a type test node.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// expression is Type.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class TypeBinaryExpression : Expression
    {
        /// <summary>
        /// The value tested.
        /// </summary>
        [DataMember(Order = 1)]
        public Expression Expression { get; set; }

        /// <summary>
        /// The type it is tested for.
        /// </summary>
        [DataMember(Order = 2)]
        public string TypeOperand { get; set; }
    }
}
