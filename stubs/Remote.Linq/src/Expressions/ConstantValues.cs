// Stand-in for the Remote.Linq library (not served): rebuilds constant values on the server.
using System;
using System.Linq;
using Aqua.Dynamic;

namespace Remote.Linq.Expressions
{
    /// <summary>
    /// Reads the value of a <see cref="ConstantExpression"/>.
    /// </summary>
    internal static class ConstantValues
    {
        /// <summary>
        /// The value of <paramref name="constant"/> as an object of <paramref name="type"/>.
        /// </summary>
        public static object GetValue(ConstantExpression constant, Type type)
        {
            if (constant.Items == null)
            {
                return ScalarValue.FromText(constant.Value, type);
            }

            var elementType = CollectionTypes.GetElementType(type);
            return CollectionTypes.Create(type, constant.Items.Select((item) => ScalarValue.FromText(item, elementType)));
        }
    }
}
