// Stand-in for the Remote.Linq library (not served): query results as DynamicObjects and back.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aqua.Dynamic;

namespace Remote.Linq.Aqua
{
    /// <summary>
    /// Carries query results through <see cref="DynamicObject"/>s: the server maps a sequence to
    /// one object per element and a scalar to one object (none for null); the client maps them
    /// back.
    /// </summary>
    internal static class QueryResultMapper
    {
        public static List<DynamicObject> MapSequence(IEnumerable results)
        {
            var mapper = new DynamicObjectMapper();
            return results.Cast<object>().Select(mapper.MapObject).ToList();
        }

        public static List<DynamicObject> MapScalar(object result)
        {
            var list = new List<DynamicObject>();
            if (result != null)
            {
                list.Add(new DynamicObjectMapper().MapObject(result));
            }

            return list;
        }

        public static List<T> ToSequence<T>(IEnumerable<DynamicObject> results)
        {
            var mapper = new DynamicObjectMapper();
            return (results ?? Enumerable.Empty<DynamicObject>()).Select((obj) => (T)mapper.Map(obj, typeof(T))).ToList();
        }

        public static TResult ToScalar<TResult>(IEnumerable<DynamicObject> results)
        {
            var obj = (results ?? Enumerable.Empty<DynamicObject>()).FirstOrDefault();
            var value = new DynamicObjectMapper().Map(obj, typeof(TResult));
            return value == null ? default(TResult) : (TResult)value;
        }
    }
}
