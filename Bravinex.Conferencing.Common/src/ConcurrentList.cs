using System.Collections.Generic;
using Bravinex.Communicator.Shared.Tools;

namespace Bravinex.Conferencing.Common
{
    /// <summary>
    /// The messenger's thread-safe set of items keyed by Id, for the conference's string ids.
    /// </summary>
    public class ConcurrentList<T> : ConcurrentList<string, T> where T : Abstract.IIdentifiable<string>
    {
        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
