// Stand-in for the Remote.Linq library (not served): the query provider of remote queryables.
using System;
using System.Collections.Generic;
using System.Linq;
using Aqua.Dynamic;
using Remote.Linq.Aqua;
using Remote.Linq.Expressions;
using L = System.Linq.Expressions;

namespace Remote.Linq.DynamicQuery
{
    /// <summary>
    /// Builds remote queries and runs them: each execution translates the LINQ expression to the
    /// serializable tree, calls the data provider once and maps the returned objects.
    /// </summary>
    internal sealed class RemoteQueryProvider : IQueryProvider
    {
        private readonly Func<Expression, IEnumerable<DynamicObject>> dataProvider;

        public RemoteQueryProvider(Func<Expression, IEnumerable<DynamicObject>> dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        public IQueryable<TElement> CreateQuery<TElement>(L.Expression expression)
        {
            return new RemoteQuery<TElement>(this, expression);
        }

        public IQueryable CreateQuery(L.Expression expression)
        {
            var elementType = CollectionTypes.GetElementType(expression.Type);
            return (IQueryable)Activator.CreateInstance(typeof(RemoteQuery<>).MakeGenericType(elementType), this, expression);
        }

        public TResult Execute<TResult>(L.Expression expression)
        {
            return QueryResultMapper.ToScalar<TResult>(this.Send(expression));
        }

        public object Execute(L.Expression expression)
        {
            var execute = typeof(RemoteQueryProvider).GetMethods()
                .Single((m) => m.Name == nameof(this.Execute) && m.IsGenericMethodDefinition)
                .MakeGenericMethod(expression.Type);
            return execute.Invoke(this, new object[] { expression });
        }

        /// <summary>
        /// Runs a sequence query.
        /// </summary>
        public List<TElement> ExecuteSequence<TElement>(L.Expression expression)
        {
            return QueryResultMapper.ToSequence<TElement>(this.Send(expression));
        }

        private IEnumerable<DynamicObject> Send(L.Expression expression)
        {
            var remote = RemoteExpressionBuilder.Build(expression, (queryable) => queryable.Provider is RemoteQueryProvider);
            return this.dataProvider(remote);
        }
    }
}
