using System;
using System.ServiceModel;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// A streamed net.tcp client of the file transfer service.
    /// </summary>
    public class TcpClientFileTransfer<T> where T : class
    {
        private readonly ChannelFactory<T> factory;
        private ICommunicationObject channel;

        public TcpClientFileTransfer(Uri address)
        {
            factory = new ChannelFactory<T>(ServiceBindings.FileTransfer(), new EndpointAddress(address));
        }

        public T Open()
        {
            var service = factory.CreateChannel();
            channel = (ICommunicationObject)service;
            channel.Open();
            return service;
        }

        public void Close()
        {
            channel?.Abort();
            factory.Abort();
        }
    }
}
