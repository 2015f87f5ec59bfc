using System;
using System.Windows;

namespace Bravinex.Communicator.Infrastructure.MVVM
{
    /// <summary>
    /// The host uses WindowsTitle and StartupLocation to set up the window, then waits for
    /// ResultReturned.
    /// </summary>
    public interface IResultWindow
    {
        /// <summary>
        /// Returns result of the modal window.
        /// </summary>
        event EventHandler<object> ResultReturned;

        string WindowsTitle { get;  }

        WindowStartupLocation StartupLocation { get; }
    }
}
