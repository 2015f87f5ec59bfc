/*
 * Wraps authentication and listener failures; the inner-exception constructors supply fixed
 * messages, so the actual cause is read from InnerException rather than Message.
 */
using System;

namespace Bravinex.Conferencing.Common.Model.Exceptions
{
    public class ClientAuthenticationException : Exception
    {
        public ClientAuthenticationException(string message) : base(message) { }
        public ClientAuthenticationException(Exception innerException) : base("Authorization failed", innerException) { }
    }

    public class ClientListennerException : Exception
    {
        public ClientListennerException(Exception innerException) : base("Client listenner failed", innerException) { }
    }
}
