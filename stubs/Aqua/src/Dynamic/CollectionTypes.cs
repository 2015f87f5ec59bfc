// Stand-in for the Aqua library (not served): element types of collections and filling them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Aqua.Dynamic
{
    /// <summary>
    /// Finds the element type of a collection type and creates a collection of that type.
    /// </summary>
    internal static class CollectionTypes
    {
        /// <summary>
        /// The element type of an array or of a type implementing IEnumerable of T; object
        /// otherwise.
        /// </summary>
        public static Type GetElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }

            var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault((i) => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable == null ? typeof(object) : enumerable.GetGenericArguments()[0];
        }

        /// <summary>
        /// A collection assignable to <paramref name="type"/> holding <paramref name="items"/>: an
        /// array for an array type, a List of the element type where one fits (ICollection,
        /// IList, IEnumerable, List), otherwise a new <paramref name="type"/> filled through its
        /// Add method (for example a HashSet).
        /// </summary>
        public static object Create(Type type, IEnumerable items)
        {
            var elementType = GetElementType(type);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (var item in items)
            {
                list.Add(item);
            }

            if (type.IsArray)
            {
                var array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            if (type.IsAssignableFrom(list.GetType()))
            {
                return list;
            }

            var collection = Activator.CreateInstance(type, true);
            var add = type.GetMethod("Add", new[] { elementType });
            foreach (var item in list)
            {
                add.Invoke(collection, new[] { item });
            }

            return collection;
        }
    }
}
