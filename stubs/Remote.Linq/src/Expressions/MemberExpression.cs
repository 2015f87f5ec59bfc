// Stand-in for the Remote.Linq library (not served): a property or field access node.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// Reads a property or a field.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class MemberExpression : Expression
    {
        /// <summary>
        /// The object read from; null for a static member.
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public Expression Instance { get; set; }

        /// <summary>
        /// The type that declares the member.
        /// </summary>
        [DataMember(Order = 2)]
        public string DeclaringType { get; set; }

        /// <summary>
        /// The member name.
        /// </summary>
        [DataMember(Order = 3)]
        public string MemberName { get; set; }
    }
}
