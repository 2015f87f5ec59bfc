// Stand-in for the Aqua library (not served): maps DynamicObjects back to typed objects.
using System;

namespace Aqua.Dynamic
{
    /// <summary>
    /// Turns a <see cref="DynamicObject"/> back into a typed object.
    /// </summary>
    public interface IDynamicObjectMapper
    {
        /// <summary>
        /// Creates an object of <paramref name="targetType"/> (or of the described type when it
        /// derives from it) from <paramref name="obj"/>; null gives null.
        /// </summary>
        object Map(DynamicObject obj, Type targetType);
    }
}
