using System.ServiceProcess;

namespace Bravinex.AssetInventoryWinSvcHost
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Blocks until the service stops; the process must be launched by the Service Control
            // Manager.
            ServiceBase.Run(new ServiceBase[] { new AssetInventoryWinService() });
        }
    }
}
