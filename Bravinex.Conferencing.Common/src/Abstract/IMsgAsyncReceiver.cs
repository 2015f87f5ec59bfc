/*
 * Contract for receiving one message of type T asynchronously, cancellably.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Bravinex.Conferencing.Common.Abstract
{
    public interface IMsgAsyncReceiver<T>
    {
        Task<T> ReceiveAsync(CancellationToken cancellation);
    }
}
