// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): query-by-example
// search over the entries of the XML directory file.
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// Finds the directory entries that match an example principal. The example's kind (user or
    /// group) picks the kind of entry; each property set on it is a condition: "*" asks for any
    /// non-empty value, a string with '*' is a wildcard pattern, any other string must be equal
    /// (ignoring case), and Enabled must be equal. Only entries under the context's container
    /// are searched. Every result is an instance of the example's own type, created through its
    /// (PrincipalContext) constructor, so a derived class such as an extension gets instances of
    /// itself.
    /// </summary>
    public class PrincipalSearcher : IDisposable
    {
        private readonly Principal queryFilter;

        /// <summary>Creates a searcher for entries like the given example.</summary>
        public PrincipalSearcher(Principal queryFilter)
        {
            this.queryFilter = queryFilter ?? throw new ArgumentNullException(nameof(queryFilter));
        }

        /// <summary>Returns every matching entry, in the order of the directory file.</summary>
        public PrincipalSearchResult<Principal> FindAll()
        {
            PrincipalContext context = queryFilter.Context;
            Type type = queryFilter.GetType();
            return new PrincipalSearchResult<Principal>(context.EntriesInContainer()
                .Where(queryFilter.Matches)
                .Select(entry => Principal.Create(type, context, entry)));
        }

        /// <summary>Nothing to release: the searcher holds no connection.</summary>
        public void Dispose()
        {
        }
    }
}
