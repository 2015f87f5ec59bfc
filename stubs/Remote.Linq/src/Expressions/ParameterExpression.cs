// Stand-in for the Remote.Linq library (not served): a lambda parameter node.
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// A lambda parameter. Every use of one parameter carries the same <see cref="Id"/>, which
    /// is what ties the uses to the declaration in <see cref="LambdaExpression.Parameters"/>.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class ParameterExpression : Expression
    {
        /// <summary>
        /// The identity of the parameter within one query.
        /// </summary>
        [DataMember(Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// The parameter name, for readability.
        /// </summary>
        [DataMember(Order = 2)]
        public string Name { get; set; }

        /// <summary>
        /// The parameter type.
        /// </summary>
        [DataMember(Order = 3)]
        public string Type { get; set; }
    }
}
