using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.SharedModel.Security.Credentials;
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// A duplex net.tcp client of the messenger: every call carries the user name and password (or,
    /// on the Windows login address, the Windows account) for the server's validator, and a refusal
    /// of them reaches the caller as a MessageSecurityException whose inner exception is the
    /// validator's fault. The certificate is not used: there is no message security to use it for.
    /// </summary>
    public class TcpClient<T> where T : class
    {
        private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(1);
        private readonly Uri address;
        private readonly object callback;
        private readonly string userName;
        private readonly string password;
        private DuplexChannelFactory<T> factory;
        private ICommunicationObject channel;

        public TcpClient(ConnectionParameters parameters, UserNamePasswdCredentials credentials)
            : this(parameters.Address, parameters.CallbackContext, parameters.Certificate, credentials.UserName, credentials.Password)
        {
        }

        public TcpClient(Uri address, object callback, X509Certificate2 certificate, string userName, string password)
        {
            this.address = address;
            this.callback = callback;
            this.userName = userName;
            this.password = password;
        }

        public CommunicationState ChannelState => channel?.State ?? CommunicationState.Created;

        public bool IsConnected => ChannelState == CommunicationState.Opened;

        public T Open(bool useWindowsAuth = false)
        {
            var credentials = useWindowsAuth
                ? new CredentialsHeader { UserName = Environment.UserDomainName + "\\" + Environment.UserName, Password = "" }
                : new CredentialsHeader { UserName = userName, Password = password };
            factory = new DuplexChannelFactory<T>(new InstanceContext(callback), ServiceBindings.Messenger(), new EndpointAddress(address));
            var service = factory.CreateChannel();
            channel = (ICommunicationObject)service;
            channel.Open();
            return (T)new CredentialsProxy(service, credentials).GetTransparentProxy();
        }

        /// <summary>
        /// Closes briefly, then aborts: Mono's duplex Close waits out the whole close timeout.
        /// </summary>
        public void Close()
        {
            try
            {
                channel?.Close(CloseTimeout);
            }
            catch (Exception)
            {
            }
            channel?.Abort();
            factory?.Abort();
        }

        /// <summary>
        /// Adds the credentials to each call's message (Mono runs no message inspector for one-way
        /// calls), and turns their refusal into a MessageSecurityException.
        /// </summary>
        private class CredentialsProxy : RealProxy
        {
            private readonly T service;
            private readonly CredentialsHeader credentials;

            public CredentialsProxy(T service, CredentialsHeader credentials) : base(typeof(T))
            {
                this.service = service;
                this.credentials = credentials;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                using (new OperationContextScope((IContextChannel)service))
                {
                    try
                    {
                        OperationContext.Current.OutgoingMessageHeaders.Add(credentials.ToHeader());
                        return new ReturnMessage(call.MethodBase.Invoke(service, call.Args), null, 0, call.LogicalCallContext, call);
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        var error = e.InnerException;
                        if (error is FaultException fault && fault.Code.Namespace == CredentialsHeader.Namespace)
                        {
                            error = new System.ServiceModel.Security.MessageSecurityException(fault.Message, fault);
                        }
                        return new ReturnMessage(error, call);
                    }
                }
            }
        }
    }
}
