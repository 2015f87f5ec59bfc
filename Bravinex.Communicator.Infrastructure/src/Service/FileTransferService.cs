using Bravinex.Communicator.Common.FileTransferReference;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class FileTransferService : IService, IInitializable, IDisposable
    {
        private TcpClientFileTransfer<IServiceFileTransfer> fileTransferClient;
        private SettingsService settings;

        public FileTransferService(SettingsService settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// A channel of its own for one transfer, which the transfer closes: the server's streamed
        /// endpoint takes one transfer per channel. Returns null until Initialize has run.
        /// </summary>
        public IServiceFileTransfer GetClient()
        {
            return fileTransferClient?.Open();
        }

        public void Initialize()
        {
            string serviceAddress = settings.Connection.FullServiceDownloadAddress;
            fileTransferClient = new TcpClientFileTransfer<IServiceFileTransfer>(new Uri(serviceAddress));
        }

        public void Dispose()
        {
            // Throws if Initialize was never called, since the client is only created there.
            fileTransferClient.Close();
        }
    }
}
