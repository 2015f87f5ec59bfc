/*
 * Raised with the new taskbar visibility as a bool argument.
 */
using System;

namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    public interface IVisibilityChanged
    {
        event Action<bool> TaskBarVisibilityChanged;
    }
}
