// Stand-in for Prism 6's event aggregator (Prism.Events): events really deliver to subscribers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// One event of each type; UIThread subscribers run through the synchronization context of the
    /// thread that made the aggregator, or on the publisher's thread where it had none.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                if (!this.events.TryGetValue(typeof(TEventType), out var found))
                {
                    found = new TEventType { SynchronizationContext = this.uiContext };
                    this.events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// A subscriber held strongly, or weakly (its target and method) unless it is to be kept
        /// alive, so a subscriber that is collected stops receiving.
        /// </summary>
        private class Subscription
        {
            public ThreadOption Option;
            public Delegate Action;
            public WeakReference Target;
            public System.Reflection.MethodInfo Method;
            public Type DelegateType;
            public Delegate Filter;

            public Delegate GetAction()
            {
                if (this.Action != null)
                    return this.Action;
                var target = this.Target.Target;
                return target == null ? null : Delegate.CreateDelegate(this.DelegateType, target, this.Method);
            }

            public bool Is(Delegate action)
                => Equals(this.Action, action) || (this.Target != null && this.Target.Target == action.Target && this.Method == action.Method);
        }

        protected void InternalSubscribe(Delegate action, ThreadOption option, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            var subscription = new Subscription { Option = option, Filter = filter, DelegateType = action.GetType() };
            if (keepSubscriberReferenceAlive || action.Target == null)
                subscription.Action = action;
            else
            {
                subscription.Target = new WeakReference(action.Target);
                subscription.Method = action.Method;
            }
            lock (this.subscriptions)
                this.subscriptions.Add(subscription);
        }

        protected void InternalPublish(object payload)
        {
            List<Subscription> current;
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => s.Action == null && !s.Target.IsAlive);
                current = this.subscriptions.ToList();
            }
            foreach (var subscription in current)
            {
                var action = subscription.GetAction();
                if (action == null)
                    continue;
                if (subscription.Filter != null && !(bool)subscription.Filter.DynamicInvoke(payload))
                    continue;
                Action invoke = () => action.DynamicInvoke(payload);
                switch (subscription.Option)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(invoke);
                        break;
                    case ThreadOption.UIThread when this.SynchronizationContext != null:
                        this.SynchronizationContext.Post(_ => invoke(), null);
                        break;
                    default:
                        invoke();
                        break;
                }
            }
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (this.subscriptions)
                this.subscriptions.RemoveAll(s => s.Is(action));
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action)
            => this.Subscribe(action, ThreadOption.PublisherThread, false, null);

        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
            => this.Subscribe(action, threadOption, false, null);

        public virtual void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
            => this.InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter);

        public virtual void Publish(TPayload payload) => this.InternalPublish(payload);

        public virtual void Unsubscribe(Action<TPayload> subscriber) => this.InternalUnsubscribe(subscriber);
    }
}
