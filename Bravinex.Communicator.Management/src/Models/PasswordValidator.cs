/*
 * Identity password validator that accepts any password. The task runs synchronously before it is
 * returned, so callers receive an already completed Success result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;

namespace Bravinex.Communicator.Management.Models
{
    public class PasswordValidator : IPasswordValidator<ApplicationUser>
    {
        public Task<IdentityResult> ValidateAsync(UserManager<ApplicationUser> manager, ApplicationUser user, string password)
        {
            var result = new Task<IdentityResult>(() => IdentityResult.Success);
            result.RunSynchronously();
            return result;
        }
    }
}
