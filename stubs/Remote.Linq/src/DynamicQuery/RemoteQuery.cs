// Stand-in for the Remote.Linq library (not served): a remote queryable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Expressions;

namespace Remote.Linq.DynamicQuery
{
    /// <summary>
    /// A query of <typeparamref name="T"/> run by a <see cref="RemoteQueryProvider"/>; each
    /// enumeration is one call to the data provider.
    /// </summary>
    internal sealed class RemoteQuery<T> : IOrderedQueryable<T>
    {
        private readonly RemoteQueryProvider provider;

        public RemoteQuery(RemoteQueryProvider provider, L.Expression expression)
        {
            this.provider = provider;
            this.Expression = expression ?? L.Expression.Constant(this, typeof(IQueryable<T>));
        }

        public Type ElementType => typeof(T);

        public L.Expression Expression { get; }

        public IQueryProvider Provider => this.provider;

        public IEnumerator<T> GetEnumerator()
        {
            return this.provider.ExecuteSequence<T>(this.Expression).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
