using System.Collections.Generic;
using System.Collections.ObjectModel;

// In the Service namespace, not Service.Tools: the view models that call these import only
// Bravinex.Communicator.Infrastructure.Service.
namespace Bravinex.Communicator.Infrastructure.Service
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one after another at the end, each with its own change notice.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
