// Stand-in for the Aqua library (not served): maps objects to DynamicObjects and back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Aqua.Dynamic
{
    /// <summary>
    /// Maps objects to <see cref="DynamicObject"/>s by reflection over their public read/write
    /// properties (the setter may be non-public; indexers are skipped), and back. A reference back
    /// to an object that is already on the current path (a cycle such as conversation,
    /// participant, conversation) becomes null, and is left out of collections.
    /// </summary>
    public class DynamicObjectMapper : IDynamicObjectMapper
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Describes <paramref name="obj"/>; null gives null.
        /// </summary>
        public DynamicObject MapObject(object obj)
        {
            return this.MapObject(obj, new HashSet<object>(ReferenceComparer.Instance));
        }

        /// <summary>
        /// Creates an object of <paramref name="targetType"/> from <paramref name="obj"/>: the
        /// described type is used when it can be resolved and derives from the target type.
        /// Collections get a List of their element type (or an array); null gives null.
        /// </summary>
        public object Map(DynamicObject obj, Type targetType)
        {
            if (targetType == null)
            {
                throw new ArgumentNullException(nameof(targetType));
            }

            if (obj == null)
            {
                return null;
            }

            var properties = obj.Properties ?? new List<DynamicProperty>();
            if (targetType == typeof(object) && obj.TypeName != null)
            {
                targetType = TypeNames.Resolve(obj.TypeName);
            }

            if (ScalarValue.IsScalar(targetType))
            {
                var value = properties.FirstOrDefault((p) => p.Name == DynamicObject.ScalarValueName);
                return value == null ? null : ScalarValue.FromText(value.Value, targetType);
            }

            // The described type wins when it is known here and fits, so that a derived entity
            // keeps its type; otherwise (for example a proxy type of the server) the target type.
            var described = TypeNames.TryResolve(obj.TypeName);
            var type = described != null && targetType.IsAssignableFrom(described) ? described : targetType;

            var instance = CreateInstance(type);
            foreach (var property in properties)
            {
                var target = FindProperty(type, property.Name);
                if (target != null)
                {
                    target.SetValue(instance, this.MapValue(property, target.PropertyType));
                }
            }

            return instance;
        }

        private DynamicObject MapObject(object obj, HashSet<object> path)
        {
            if (obj == null)
            {
                return null;
            }

            var type = obj.GetType();
            var result = new DynamicObject { TypeName = TypeNames.GetName(type) };
            if (ScalarValue.IsScalar(type))
            {
                result.Properties.Add(new DynamicProperty { Name = DynamicObject.ScalarValueName, TypeName = result.TypeName, Value = ScalarValue.ToText(obj) });
                return result;
            }

            path.Add(obj);
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    result.Properties.Add(this.MapProperty(property.Name, property.GetValue(obj), path));
                }
            }

            path.Remove(obj);
            return result;
        }

        private DynamicProperty MapProperty(string name, object value, HashSet<object> path)
        {
            var result = new DynamicProperty { Name = name };
            if (value == null)
            {
                return result;
            }

            if (ScalarValue.IsScalar(value.GetType()))
            {
                result.TypeName = TypeNames.GetName(value.GetType());
                result.Value = ScalarValue.ToText(value);
            }
            else if (value is IEnumerable items)
            {
                result.Items = items.Cast<object>()
                    .Where((item) => item == null || !path.Contains(item))
                    .Select((item) => this.MapObject(item, path))
                    .ToList();
            }
            else if (!path.Contains(value))
            {
                result.Object = this.MapObject(value, path);
            }

            return result;
        }

        private object MapValue(DynamicProperty property, Type type)
        {
            if (property.Items != null)
            {
                var elementType = CollectionTypes.GetElementType(type);
                return CollectionTypes.Create(type, property.Items.Select((item) => this.Map(item, elementType)));
            }

            if (property.Object != null)
            {
                return this.Map(property.Object, type);
            }

            if (property.Value != null)
            {
                var valueType = ScalarValue.IsScalar(type) ? type : TypeNames.Resolve(property.TypeName);
                return ScalarValue.FromText(property.Value, valueType);
            }

            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidOperationException("Cannot create an instance of '" + type + "'.");
            }

            var constructor = type.GetConstructor(InstanceMembers, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            // Looked up on the declaring type, so that a private setter of a base class is found.
            for (var current = type; current != null; current = current.BaseType)
            {
                var property = current.GetProperty(name, InstanceMembers | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    return property.CanWrite && property.GetIndexParameters().Length == 0 ? property : null;
                }
            }

            return null;
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
