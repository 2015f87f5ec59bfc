using Microsoft.AspNetCore.Http;

namespace Bravinex.Communicator.Management.Helpers
{
    /// <summary>
    /// The current request's context, for the code that asks for it as System.Web did; Startup
    /// gives it the accessor.
    /// </summary>
    public static class HttpContext
    {
        public static IHttpContextAccessor Accessor { get; set; }

        public static Microsoft.AspNetCore.Http.HttpContext Current => Accessor?.HttpContext;
    }
}
