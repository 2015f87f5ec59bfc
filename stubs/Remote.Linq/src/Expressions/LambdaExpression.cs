// Stand-in for the Remote.Linq library (not served): a lambda node.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// A lambda such as the predicate of a Where.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class LambdaExpression : Expression
    {
        /// <summary>
        /// The delegate type, for example Func`2 of the entity and Boolean.
        /// </summary>
        [DataMember(Order = 1)]
        public string Type { get; set; }

        /// <summary>
        /// The declared parameters.
        /// </summary>
        [DataMember(Order = 2)]
        public List<ParameterExpression> Parameters { get; set; }

        /// <summary>
        /// The body.
        /// </summary>
        [DataMember(Order = 3)]
        public Expression Body { get; set; }
    }
}
