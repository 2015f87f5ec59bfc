// Stand-in for the Aqua library (not served): one named value of a DynamicObject.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Aqua.Dynamic
{
    /// <summary>
    /// One named value of a <see cref="DynamicObject"/>. At most one of <see cref="Value"/>,
    /// <see cref="Object"/> and <see cref="Items"/> is set; none set means null.
    /// </summary>
    [DataContract(Name = "DynamicProperty", Namespace = DynamicObject.ContractNamespace)]
    public class DynamicProperty
    {
        /// <summary>
        /// The property name.
        /// </summary>
        [DataMember(Order = 1)]
        public string Name { get; set; }

        /// <summary>
        /// The type of a scalar value (string, number, bool, DateTime, Guid, TimeSpan, byte[],
        /// enum, ...), named as in <see cref="DynamicObject.TypeName"/>; null otherwise.
        /// </summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string TypeName { get; set; }

        /// <summary>
        /// A scalar value written as invariant text (byte arrays as Base64, enums as their number).
        /// </summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string Value { get; set; }

        /// <summary>
        /// A nested object, such as a reference navigation property.
        /// </summary>
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public DynamicObject Object { get; set; }

        /// <summary>
        /// The elements of a collection, such as a collection navigation property; scalar elements
        /// are wrapped as objects with a single "Value" property.
        /// </summary>
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public List<DynamicObject> Items { get; set; }
    }
}
