using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// The bindings the server opens its net.tcp services with and its clients reach them by.
    /// Neither has transport or message security (Mono's WCF has none); the messenger's calls carry
    /// their credentials in a CredentialsHeader.
    /// </summary>
    public static class ServiceBindings
    {
        public static Binding Messenger()
        {
            return new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
                ReceiveTimeout = TimeSpan.MaxValue,
            };
        }

        /// <summary>
        /// Streamed net.tcp, which on Mono needs the largest reader quotas.
        /// </summary>
        public static Binding FileTransfer()
        {
            return new NetTcpBinding(SecurityMode.None)
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = long.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
            };
        }
    }
}
