// Stand-in for the Remote.Linq library (not served): a constant node.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// A constant: null, a scalar (string, number, bool, enum, Guid, DateTime, their nullable
    /// forms, ...) written as invariant text, or an array or list of scalars with one text per
    /// element. Captured variables are turned into constants on the client before sending.
    /// </summary>
    [DataContract(Namespace = Expression.ContractNamespace)]
    public class ConstantExpression : Expression
    {
        /// <summary>
        /// The type of the constant node, for example Nullable`1 of DateTime or List`1 of Guid.
        /// </summary>
        [DataMember(Order = 1)]
        public string Type { get; set; }

        /// <summary>
        /// A scalar value as text; null for null and for collections.
        /// </summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string Value { get; set; }

        /// <summary>
        /// The elements of an array or list of scalars as text; null when the constant is not a
        /// collection.
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public List<string> Items { get; set; }
    }
}
