// Stand-in for the Remote.Linq library (not served): creates remote queryables and records includes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Aqua.Dynamic;
using Remote.Linq.DynamicQuery;
using L = System.Linq.Expressions;

namespace Remote.Linq
{
    /// <summary>
    /// Entry points of a remote query on the client.
    /// </summary>
    public static class RemoteQueryable
    {
        /// <summary>
        /// Creates a queryable of <typeparamref name="T"/> whose every execution (enumeration, or a
        /// scalar operator such as Count, Any or FirstOrDefault) turns the query into a
        /// serializable <see cref="Expressions.Expression"/>, calls
        /// <paramref name="dataProvider"/> once with it, and maps the returned objects back to
        /// <typeparamref name="T"/> or to the scalar result. Can be called as an extension method.
        /// </summary>
        public static IQueryable<T> Create<T>(this Func<Expressions.Expression, IEnumerable<DynamicObject>> dataProvider)
        {
            if (dataProvider == null)
            {
                throw new ArgumentNullException(nameof(dataProvider));
            }

            return new RemoteQueryProvider(dataProvider).CreateQuery<T>(null);
        }

        /// <summary>
        /// Asks the server to load the navigation property selected by <paramref name="path"/>
        /// (for example u => u.OrganizationalUnit.Parent) with the results. On a queryable that is
        /// not remote the source is returned unchanged.
        /// </summary>
        public static IQueryable<T> Include<T, TProperty>(this IQueryable<T> source, L.Expression<Func<T, TProperty>> path)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (!(source.Provider is RemoteQueryProvider))
            {
                return source;
            }

            var method = ((MethodInfo)MethodBase.GetCurrentMethod()).MakeGenericMethod(typeof(T), typeof(TProperty));
            return source.Provider.CreateQuery<T>(L.Expression.Call(null, method, source.Expression, L.Expression.Quote(path)));
        }
    }
}
