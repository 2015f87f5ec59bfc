/*
 * Holds the process-wide logger, created by the static constructor on first use of Tools and
 * writing to Logs/log.txt under the server data path.
 */
using Bravinex.Communicator.Server.Service;
using System.IO;
using Bravinex.Communicator.Common.Tools;
using Microsoft.Deployment.WindowsInstaller;

namespace Bravinex.Communicator.Server
{
    public static class Tools
    {
        public static ThreadedLogger Logger;

        static Tools()
        {
            Logger = new ThreadedLogger(Path.Combine(ServerData.GetPath(), "Logs", "log.txt"));
        }
    }
}
