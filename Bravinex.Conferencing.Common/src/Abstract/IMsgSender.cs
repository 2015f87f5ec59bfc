/*
 * Sends one message of type T synchronously, returning an int.
 */
namespace Bravinex.Conferencing.Common.Abstract
{
    public interface IMsgSender<T>
    {
        int Send(T data);
    }
}
