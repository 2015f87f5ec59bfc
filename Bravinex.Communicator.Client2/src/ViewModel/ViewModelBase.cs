using System;
using System.Windows;
using System.Windows.Threading;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel
{
    /// <summary>
    /// Base of view models that prepare data off the UI thread and hand the results to the UI
    /// thread.
    /// </summary>
    public abstract class ViewModelBase : BindableBase
    {
        /// <summary>
        /// Queues the action on the application's UI thread and returns at once; the returned
        /// operation can be awaited (or its Task taken) to wait for the action.
        /// </summary>
        public static DispatcherOperation RunOnUIThreadAsync(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return Application.Current.Dispatcher.InvokeAsync(action, priority);
        }
    }
}
