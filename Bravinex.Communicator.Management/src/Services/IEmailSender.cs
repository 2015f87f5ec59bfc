/*
 * Contract for sending an email with subject and body asynchronously.
 */
using System.Threading.Tasks;

namespace Bravinex.Communicator.Management.Services
{
    public interface IEmailSender
    {
        Task SendEmailAsync(string email, string subject, string message);
    }
}
