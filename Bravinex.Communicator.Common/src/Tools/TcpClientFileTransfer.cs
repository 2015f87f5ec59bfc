using System;
using System.ServiceModel;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// A streamed net.tcp client of the file transfer service. Each Open gives a channel with a
    /// factory of its own: Mono disposes a channel's factory when the channel is closed.
    /// </summary>
    public class TcpClientFileTransfer<T> where T : class
    {
        private readonly Uri address;
        private ChannelFactory<T> factory;
        private ICommunicationObject channel;

        public TcpClientFileTransfer(Uri address)
        {
            this.address = address;
        }

        public T Open()
        {
            factory = new ChannelFactory<T>(ServiceBindings.FileTransfer(), new EndpointAddress(address));
            var service = factory.CreateChannel();
            channel = (ICommunicationObject)service;
            channel.Open();
            return service;
        }

        public void Close()
        {
            channel?.Abort();
            factory?.Abort();
        }
    }
}
