using System;
namespace Bravinex.Conferencing.Common.Abstract
{
    /// <summary>
    /// Two-way message channel; also IDisposable, so dispose it when it is finished.
    /// </summary>
    public interface IMsgDispatcher<T> : IMsgSender<T>, IMsgReceiver<T>, IDisposable
    {
        /// <summary>
        /// Sending and receiving without blocking, next to the blocking Send and Receive.
        /// </summary>
        int TrySend(T data);
        T TryReceive();
        void Disconnect();

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        bool IsConnected { get; }

        /// <summary>
        /// Indicates whether can send with no blocking
        /// </summary>
        bool CanSendWithoutBlocking { get; }
    }
}
