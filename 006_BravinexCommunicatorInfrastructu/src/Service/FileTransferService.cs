using Bravinex.Communicator.Common.FileTransferReference;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class FileTransferService : IService, IInitializable, IDisposable
    {
        private TcpClientFileTransfer<IServiceFileTransfer> fileTransferClient;
        private IServiceFileTransfer serviceProxy;
        private SettingsService settings;

        public FileTransferService(SettingsService settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Returns null until Initialize has run.
        /// </summary>
        public IServiceFileTransfer GetClient()
        {
            return serviceProxy;
        }

        public void Initialize()
        {
            string serviceAddress = settings.Connection.FullServiceDownloadAddress;
            fileTransferClient = new TcpClientFileTransfer<IServiceFileTransfer>(new Uri(serviceAddress));
            // The proxy is opened eagerly once; it is not reopened if the channel later faults.
            serviceProxy = fileTransferClient.Open();
        }

        public void Dispose()
        {
            // Throws if Initialize was never called, since the client is only created there.
            fileTransferClient.Close();
        }
    }
}
