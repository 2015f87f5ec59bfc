// Stand-in for the Aqua library (not served): a serializable bag of named values describing one object.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Aqua.Dynamic
{
    /// <summary>
    /// Describes one object by its type name and its read/write properties, in a form that
    /// DataContractSerializer carries without known types: scalar values travel as text,
    /// nested objects and lists of objects in their own typed members (see
    /// <see cref="DynamicProperty"/>). A scalar result (for example a Count) is described as an
    /// object of the scalar's type with a single property named "Value".
    /// </summary>
    [DataContract(Name = "DynamicObject", Namespace = DynamicObject.ContractNamespace)]
    public class DynamicObject
    {
        internal const string ContractNamespace = "urn:bravinex:aqua:dynamic";

        /// <summary>
        /// The name of the property that holds the value of a scalar described as an object.
        /// </summary>
        internal const string ScalarValueName = "Value";

        /// <summary>
        /// Creates an empty object with no type name and no properties.
        /// </summary>
        public DynamicObject()
        {
            this.Properties = new List<DynamicProperty>();
        }

        /// <summary>
        /// The type of the described object: the full name for types of mscorlib, otherwise the
        /// assembly-qualified name.
        /// </summary>
        [DataMember(Order = 1)]
        public string TypeName { get; set; }

        /// <summary>
        /// The described properties, in declaration order.
        /// </summary>
        [DataMember(Order = 2)]
        public List<DynamicProperty> Properties { get; set; }
    }
}
