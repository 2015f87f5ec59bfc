using System.ServiceProcess;

namespace Bravinex.Communicator.Server
{
    /// <summary>
    /// The Windows service the server runs as; the management console restarts it by its name.
    /// </summary>
    public class ServerService : ServiceBase
    {
        private MessengerServer server;

        public ServerService()
        {
            ServiceName = "Bravinex.Communicator.Server";
        }

        protected override void OnStart(string[] args)
        {
            server = new MessengerServer();
            server.Start();
        }

        protected override void OnStop()
        {
            server?.Stop();
        }
    }

    public static class Program
    {
        public static void Main()
        {
            ServiceBase.Run(new ServerService());
        }
    }
}
