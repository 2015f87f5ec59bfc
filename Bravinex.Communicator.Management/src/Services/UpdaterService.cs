/*
 * Downloads update information from the configured address with a blocking request, parses the
 * JSON into an UpdateInfo, and returns null when the download or the parsing fails.
 */
using Newtonsoft.Json;
using System.Net;
using System.Text;
using Bravinex.Communicator.Common.DTO.Updater;
using Bravinex.Communicator.Management.Configuration;

namespace Bravinex.Communicator.Management.Services
{
    public class UpdaterService
    {
        /// <summary>
        /// Callers must handle a null result, which stands for any failure.
        /// </summary>
        public UpdateInfo GetInfo()
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    // Body is read as UTF-8 before it is parsed into UpdateInfo.
                    return JsonConvert.DeserializeObject<UpdateInfo>(client.DownloadString(ConsoleConfiguration.ConsoleSettings.UpdateInfoAddress));
                }
                catch
                {
                    // The bare catch hides the cause, so a network error, a bad address and
                    // malformed JSON all give the same null.
                    return null;
                }
            }
        }
    }
}
