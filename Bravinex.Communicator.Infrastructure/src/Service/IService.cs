using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;

namespace Bravinex.Communicator.Infrastructure.Service
{
    /// <summary>
    /// A service that ServiceClient initializes after each connection and disposes on logout.
    /// </summary>
    public interface IService : IInitializable, IDisposable
    {
    }
}
