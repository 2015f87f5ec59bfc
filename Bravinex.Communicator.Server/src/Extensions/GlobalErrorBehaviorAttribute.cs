using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Bravinex.Communicator.Server.Extensions
{
    /// <summary>
    /// Adds an error handler of the given type to every channel of the service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GlobalErrorBehaviorAttribute : Attribute, IServiceBehavior
    {
        private readonly Type errorHandlerType;

        public GlobalErrorBehaviorAttribute(Type errorHandlerType)
        {
            this.errorHandlerType = errorHandlerType;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            var handler = (IErrorHandler)Activator.CreateInstance(errorHandlerType);
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(handler);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    /// <summary>
    /// Logs unexpected errors, and sends a fault's own code and reason to the caller as the reply
    /// of the operation that failed.
    /// </summary>
    public class GlobalErrorHandler : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            if (!(Unwrap(error) is FaultException))
            {
                Tools.Logger.LogMessage("Service error: " + error);
            }
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (Unwrap(error) is FaultException faultException && !(faultException.GetType().IsGenericType))
            {
                var action = OperationContext.Current?.IncomingMessageHeaders?.Action;
                // Mono leaves the code of a FaultException made without one nameless.
                var code = string.IsNullOrEmpty(faultException.Code?.Name) ? new FaultCode("Sender") : faultException.Code;
                fault = Message.CreateMessage(version, MessageFault.CreateFault(code, faultException.Reason), action == null ? null : action + "Response");
            }
        }

        private static Exception Unwrap(Exception error)
        {
            return error is TargetInvocationException invocation && invocation.InnerException != null ? invocation.InnerException : error;
        }
    }
}
