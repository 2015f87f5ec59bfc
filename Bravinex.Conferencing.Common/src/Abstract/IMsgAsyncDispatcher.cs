namespace Bravinex.Conferencing.Common.Abstract
{
    /// <summary>
    /// Two-way message channel with the asynchronous send and receive beside the blocking ones.
    /// </summary>
    public interface IMsgAsyncDispatcher<T> : IMsgDispatcher<T>, IMsgAsyncSender<T>, IMsgAsyncReceiver<T>
    {
    }
}
