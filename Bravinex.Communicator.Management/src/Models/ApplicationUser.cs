/*
 * Identity user type with no members beyond those inherited from IdentityUser.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;

namespace Bravinex.Communicator.Management.Models
{
    public class ApplicationUser : IdentityUser
    {
    }
}
