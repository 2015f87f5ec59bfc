/*
 * Contract for sending a text message to a phone number asynchronously.
 */
using System.Threading.Tasks;

namespace Bravinex.Communicator.Management.Services
{
    public interface ISmsSender
    {
        Task SendSmsAsync(string number, string message);
    }
}
