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

    public class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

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

        protected class Subscription
        {
            public SubscriptionToken Token;
            public ThreadOption Option;
            public Delegate Action;
            public WeakReference Target;
            public System.Reflection.MethodInfo Method;
            public Delegate Filter;

            public Delegate GetAction()
            {
                if (this.Action != null)
                    return this.Action;
                var target = this.Target.Target;
                return target == null ? null : Delegate.CreateDelegate(this.DelegateType, target, this.Method);
            }

            public Type DelegateType;
        }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption option, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            var subscription = new Subscription { Token = new SubscriptionToken(), Option = option, Filter = filter, DelegateType = action.GetType() };
            if (keepSubscriberReferenceAlive || action.Target == null)
                subscription.Action = action;
            else
            {
                subscription.Target = new WeakReference(action.Target);
                subscription.Method = action.Method;
            }
            lock (this.subscriptions)
                this.subscriptions.Add(subscription);
            return subscription.Token;
        }

        protected void InternalPublish(object payload, bool hasPayload)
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
                Action invoke = () => { if (hasPayload) action.DynamicInvoke(payload); else action.DynamicInvoke(); };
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

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (this.subscriptions)
                this.subscriptions.RemoveAll(s => s.Token == token);
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (this.subscriptions)
                this.subscriptions.RemoveAll(s => Equals(s.Action, action) || (s.Target != null && s.Target.Target == action.Target && s.Method == action.Method));
        }

        protected bool InternalContains(Delegate action)
        {
            lock (this.subscriptions)
                return this.subscriptions.Any(s => Equals(s.Action, action) || (s.Target != null && s.Target.Target == action.Target && s.Method == action.Method));
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
            => this.InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public void Publish() => this.InternalPublish(null, false);

        public void Unsubscribe(Action subscriber) => this.InternalUnsubscribe(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
            => this.Subscribe(action, ThreadOption.PublisherThread, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
            => this.Subscribe(action, threadOption, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
            => this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
            => this.InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter);

        public virtual void Publish(TPayload payload) => this.InternalPublish(payload, true);

        public virtual void Unsubscribe(Action<TPayload> subscriber) => this.InternalUnsubscribe(subscriber);

        public virtual bool Contains(Action<TPayload> subscriber) => this.InternalContains(subscriber);
    }
}
