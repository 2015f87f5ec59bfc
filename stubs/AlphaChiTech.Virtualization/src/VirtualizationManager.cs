// Stand-in for AlphaChiTech.Virtualization's VirtualizationManager: how the virtualizing
// collections get back to the UI thread. The application sets UIThreadExcecuteAction (run an
// action on the UI thread); until it does, actions wait in a queue that ProcessActions, called
// on the UI thread, runs.
using System;
using System.Collections.Concurrent;

namespace AlphaChiTech.Virtualization
{
    public class VirtualizationManager
    {
        private static readonly Lazy<VirtualizationManager> instance = new Lazy<VirtualizationManager>(() => new VirtualizationManager());

        private readonly ConcurrentQueue<Action> queued = new ConcurrentQueue<Action>();
        private Action<Action> uiThreadExcecuteAction;

        private VirtualizationManager()
        {
        }

        public static VirtualizationManager Instance => instance.Value;

        /// <summary>
        /// True once UIThreadExcecuteAction is set.
        /// </summary>
        public static bool IsInitialized => instance.IsValueCreated && instance.Value.uiThreadExcecuteAction != null;

        public Action<Action> UIThreadExcecuteAction
        {
            get => this.uiThreadExcecuteAction;
            set => this.uiThreadExcecuteAction = value;
        }

        /// <summary>
        /// Runs the queued actions; call it on the UI thread.
        /// </summary>
        public void ProcessActions()
        {
            while (this.queued.TryDequeue(out var action))
                action();
        }

        /// <summary>
        /// Runs action on the UI thread through UIThreadExcecuteAction, or queues it for
        /// ProcessActions while that is not set.
        /// </summary>
        public void RunOnUI(Action action)
        {
            var run = this.uiThreadExcecuteAction;
            if (run != null)
                run(action);
            else
                this.queued.Enqueue(action);
        }
    }
}
