// Stand-in for the Remote.Linq library (not served): a method call node.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// Calls a static or instance method, for example Queryable.Where or string.Contains. The
    /// method is found again by its declaring type, name, generic arguments and the types of its
    /// parameters (after the generic arguments are applied).
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class MethodCallExpression : Expression
    {
        /// <summary>
        /// The object called on; null for a static method.
        /// </summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public Expression Instance { get; set; }

        /// <summary>
        /// The type that declares the method.
        /// </summary>
        [DataMember(Order = 2)]
        public string DeclaringType { get; set; }

        /// <summary>
        /// The method name.
        /// </summary>
        [DataMember(Order = 3)]
        public string MethodName { get; set; }

        /// <summary>
        /// The generic arguments of a generic method; empty otherwise.
        /// </summary>
        [DataMember(Order = 4)]
        public List<string> GenericArguments { get; set; }

        /// <summary>
        /// The parameter types of the (closed) method.
        /// </summary>
        [DataMember(Order = 5)]
        public List<string> ParameterTypes { get; set; }

        /// <summary>
        /// The arguments.
        /// </summary>
        [DataMember(Order = 6)]
        public List<Expression> Arguments { get; set; }
    }
}
