using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Bravinex.Communicator.Management
{
    public class Startup
    {
        /// <summary>
        /// MVC, and a cookie that carries the signed-in user's name and role (see AccountController).
        /// </summary>
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddHttpContextAccessor();
            services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
                .AddCookie(options =>
                {
                    options.LoginPath = "/Account/Login";
                    options.AccessDeniedPath = "/Account/Login";
                });
            services.AddMvc();
        }

        public void Configure(IApplicationBuilder app)
        {
            Helpers.HttpContext.Accessor = app.ApplicationServices.GetRequiredService<IHttpContextAccessor>();
            app.UseAuthentication();
            app.UseMvc(routes => routes.MapRoute("default", "{controller=Home}/{action=Index}/{id?}"));
        }
    }
}
