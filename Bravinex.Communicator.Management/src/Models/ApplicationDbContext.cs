/*
 * Entity Framework Core context holding the ASP.NET Core Identity tables for ApplicationUser. Its
 * model setup only calls the base configuration.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace Bravinex.Communicator.Management.Models
{
    public class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);
        }
    }
}
