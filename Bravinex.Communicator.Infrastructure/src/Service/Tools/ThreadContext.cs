using System;
using System.Windows;
using System.Windows.Threading;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    /// <summary>
    /// Runs code on the application's UI thread from any thread.
    /// </summary>
    public static class ThreadContext
    {
        /// <summary>
        /// Runs the action on the UI thread at the given priority and returns when it has run.
        /// </summary>
        public static void RunOnUIThread(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            Application.Current.Dispatcher.Invoke(action, priority);
        }

        /// <summary>
        /// Runs the function on the UI thread and returns its result. For an async function the
        /// result is its task, so awaiting it waits for the whole function.
        /// </summary>
        public static T RunOnUIThread<T>(Func<T> function, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return Application.Current.Dispatcher.Invoke(function, priority);
        }

        /// <summary>
        /// Queues the action on the UI thread and returns at once.
        /// </summary>
        public static DispatcherOperation RunOnUIThreadAsync(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return Application.Current.Dispatcher.InvokeAsync(action, priority);
        }
    }
}
