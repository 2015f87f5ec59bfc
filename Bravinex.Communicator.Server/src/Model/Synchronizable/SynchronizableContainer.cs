using Bravinex.Communicator.Common.SharedModel;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Bravinex.Communicator.Server.Model.Synchronizable
{
    /// <summary>
    /// Items of one kind kept by id and brought up to date from their sources by Synchronize.
    /// </summary>
    public abstract class SynchronizableContainer<T>
    {
        protected SynchronizableContainer(List<DataAcquirer<T>> dataAcquirers)
        {
            DataAcquirers = dataAcquirers ?? new List<DataAcquirer<T>>();
            Items = new ConcurrentDictionary<string, T>();
        }

        public ConcurrentDictionary<string, T> Items { get; protected set; }

        public List<DataAcquirer<T>> DataAcquirers { get; protected set; }

        public abstract void Synchronize();
    }
}
