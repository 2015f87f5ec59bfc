// Stand-in for the Remote.Linq.EntityFramework library (not served): runs a remote query on an EF6 DbContext.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using Aqua.Dynamic;
using Remote.Linq.Expressions;

namespace Remote.Linq.EntityFramework
{
    /// <summary>
    /// Runs a serializable query with Entity Framework 6.
    /// </summary>
    public static class EntityFrameworkExpressionExtensions
    {
        private static readonly MethodInfo SetMethod = typeof(EntityFrameworkExpressionExtensions)
            .GetMethod(nameof(GetSet), BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Runs <paramref name="expression"/> on <paramref name="dbContext"/>: each query root of
        /// entity type T reads dbContext.Set&lt;T&gt;() without tracking, each Include becomes
        /// EF's Include with the same path, and lazy loading and proxy creation are off while it
        /// runs, so that only the included navigation properties are loaded. The results are
        /// materialised before returning, so the context may be disposed right after.
        /// </summary>
        public static IEnumerable<DynamicObject> ExecuteWithEntityFramework(this Expression expression, DbContext dbContext)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            if (dbContext == null)
            {
                throw new ArgumentNullException(nameof(dbContext));
            }

            var configuration = dbContext.Configuration;
            var lazyLoading = configuration.LazyLoadingEnabled;
            var proxyCreation = configuration.ProxyCreationEnabled;
            configuration.LazyLoadingEnabled = false;
            configuration.ProxyCreationEnabled = false;
            try
            {
                return expression.Execute(
                    (type) => (IQueryable)SetMethod.MakeGenericMethod(type).Invoke(null, new object[] { dbContext }),
                    (query, path) => QueryableExtensions.Include(query, path));
            }
            finally
            {
                configuration.LazyLoadingEnabled = lazyLoading;
                configuration.ProxyCreationEnabled = proxyCreation;
            }
        }

        private static IQueryable<T> GetSet<T>(DbContext dbContext)
            where T : class
        {
            return dbContext.Set<T>().AsNoTracking();
        }
    }
}
