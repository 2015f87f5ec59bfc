// Stand-in for the Remote.Linq library (not served): runs a serializable query on the server.
using System;
using System.Collections.Generic;
using System.Linq;
using Aqua.Dynamic;
using Remote.Linq.Aqua;
using Remote.Linq.Expressions;

namespace Remote.Linq
{
    /// <summary>
    /// Server side of a remote query, independent of the data store.
    /// </summary>
    public static class ExpressionExecutor
    {
        /// <summary>
        /// Rebuilds the LINQ expression of <paramref name="expression"/>, with each query root of
        /// entity type T replaced by <paramref name="queryableProvider"/>(T), runs it and returns
        /// the results as a materialised list: one object per element of a sequence, or, for a
        /// scalar operator, one object holding the scalar (none when it is null).
        /// <paramref name="includeHandler"/> receives each Include with its dotted path
        /// ("OrganizationalUnit.Parent") and returns the query to go on with; without it includes
        /// are dropped, which suits in-memory queryables whose objects are already connected.
        /// </summary>
        public static IEnumerable<DynamicObject> Execute(this Expression expression, Func<Type, IQueryable> queryableProvider, Func<IQueryable, string, IQueryable> includeHandler = null)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            var builder = new LinqExpressionBuilder(queryableProvider, includeHandler);
            var linq = builder.Build(expression);
            if (builder.Provider == null)
            {
                throw new InvalidOperationException("The expression has no query root.");
            }

            if (typeof(IQueryable).IsAssignableFrom(linq.Type))
            {
                var query = linq is System.Linq.Expressions.ConstantExpression constant
                    ? (IQueryable)constant.Value
                    : builder.Provider.CreateQuery(linq);
                return QueryResultMapper.MapSequence(query);
            }

            return QueryResultMapper.MapScalar(builder.Provider.Execute(linq));
        }
    }
}
