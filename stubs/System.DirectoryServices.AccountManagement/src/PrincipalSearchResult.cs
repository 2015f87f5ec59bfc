// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): the list of
// principals a search or GetGroups returns, already read in full from the directory file.
using System.Collections;
using System.Collections.Generic;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// The principals found by <see cref="PrincipalSearcher.FindAll"/> or
    /// <see cref="Principal.GetGroups"/>, in the order of the directory file.
    /// </summary>
    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> items;

        internal PrincipalSearchResult(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        /// <summary>Enumerates the principals found.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Nothing to release: the results hold no connection.</summary>
        public void Dispose()
        {
        }
    }
}
