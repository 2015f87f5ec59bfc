/*
 * Synchronous contract that returns one received message of type T.
 */
namespace Bravinex.Conferencing.Common.Abstract
{
    public interface IMsgReceiver<T>
    {
        T Receive();
    }
}
