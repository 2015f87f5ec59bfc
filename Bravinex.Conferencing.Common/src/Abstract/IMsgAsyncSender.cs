using System.Threading;
using System.Threading.Tasks;

namespace Bravinex.Conferencing.Common.Abstract
{
    /// <summary>
    /// Asynchronous send of one message of type T, cancellable through the token.
    /// </summary>
    public interface IMsgAsyncSender<T>
    {
        /// <summary>
        /// Sends the async.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="data">Data.</param>
        /// <param name="cancellation">Cancellation.</param>
        Task SendAsync(T data, CancellationToken cancellation);
    }
}
