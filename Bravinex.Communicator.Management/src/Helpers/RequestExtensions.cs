using Microsoft.AspNetCore.Http;

namespace Bravinex.Communicator.Management.Helpers
{
    public static class RequestExtensions
    {
        /// <summary>
        /// True for a request made by the pages' scripts (jQuery marks them with X-Requested-With).
        /// </summary>
        public static bool IsAjaxRequest(this HttpRequest request)
        {
            return request.Headers["X-Requested-With"] == "XMLHttpRequest";
        }
    }
}
