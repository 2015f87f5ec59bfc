using System;
using System.Collections.Generic;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Calls the handler registered for a message's own type.
    /// </summary>
    public class MessageHandler<T> where T : class
    {
        private readonly Dictionary<Type, Action<T>> handlers = new Dictionary<Type, Action<T>>();

        public void AddHandler<TMessage>(Action<TMessage> handler) where TMessage : T
        {
            handlers[typeof(TMessage)] = message => handler((TMessage)message);
        }

        /// <summary>
        /// False for null and for a message no handler takes.
        /// </summary>
        public bool Handle(T message)
        {
            if (message == null || !handlers.TryGetValue(message.GetType(), out var handler))
            {
                return false;
            }
            handler(message);
            return true;
        }
    }

    /// <summary>
    /// Calls the handler registered for a message's own type, with the sender of the message in
    /// caller. Each connection is handled on a thread of its own, so caller belongs to the thread
    /// and one handler serves every connection.
    /// </summary>
    public class MessageHandler<TCaller, T> : MessageHandler<T> where T : class
    {
        [ThreadStatic]
        private static TCaller currentCaller;

        protected TCaller caller => currentCaller;

        public bool Handle(TCaller caller, T message)
        {
            currentCaller = caller;
            return Handle(message);
        }
    }
}
