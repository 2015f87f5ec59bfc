using Bravinex.Communicator.Common.Tools;
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Bravinex.Communicator.Server.Model.Connectivity
{
    /// <summary>
    /// Has the validator decide the user of every call an endpoint receives, from the credentials
    /// header the call carries, before the operation runs. On the Windows login endpoint the header
    /// names the Windows account.
    /// </summary>
    public class CredentialsBehavior : IEndpointBehavior
    {
        private readonly CustomUserNamePasswordValidator validator;
        private readonly bool windowsLogin;

        public CredentialsBehavior(CustomUserNamePasswordValidator validator, bool windowsLogin)
        {
            this.validator = validator;
            this.windowsLogin = windowsLogin;
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (var operation in endpointDispatcher.DispatchRuntime.Operations)
            {
                operation.Invoker = new CredentialsInvoker(operation.Invoker, validator, windowsLogin);
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    /// <summary>
    /// Runs the operation for the user the credentials belong to, whose id it leaves in the call's
    /// message properties; a refusal reaches the caller as the validator's fault.
    /// </summary>
    public class CredentialsInvoker : IOperationInvoker
    {
        public const string UserIdProperty = "Bravinex.Communicator.UserId";
        private readonly IOperationInvoker inner;
        private readonly CustomUserNamePasswordValidator validator;
        private readonly bool windowsLogin;

        public CredentialsInvoker(IOperationInvoker inner, CustomUserNamePasswordValidator validator, bool windowsLogin)
        {
            this.inner = inner;
            this.validator = validator;
            this.windowsLogin = windowsLogin;
        }

        public bool IsSynchronous => inner.IsSynchronous;

        public object[] AllocateInputs() => inner.AllocateInputs();

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            Authenticate();
            return inner.Invoke(instance, inputs, out outputs);
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            return inner.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            return inner.InvokeEnd(instance, out outputs, result);
        }

        private void Authenticate()
        {
            var context = OperationContext.Current;
            try
            {
                var credentials = CredentialsHeader.From(context.IncomingMessageHeaders) ?? new CredentialsHeader();
                var user = windowsLogin
                    ? validator.AuthenticateWindowsUser(credentials.UserName)
                    : validator.Authenticate(credentials.UserName, credentials.Password);
                context.IncomingMessageProperties[UserIdProperty] = user.UserId;
            }
            catch (FaultException refusal)
            {
                // Thrown as from the operation itself, so the service's error handling makes the
                // fault of it; the code's namespace tells the client that the credentials were
                // refused (TcpClient<T> makes a MessageSecurityException of it).
                throw new TargetInvocationException(new FaultException(refusal.Reason, new FaultCode(refusal.Code.Name, CredentialsHeader.Namespace)));
            }
        }
    }
}
