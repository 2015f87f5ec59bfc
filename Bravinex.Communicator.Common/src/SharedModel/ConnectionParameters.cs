/*
 * Groups an address, a callback context object and a certificate for opening a connection; the
 * setters are protected, so only the constructor or a subclass can set them.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    public class ConnectionParameters
    {
        public ConnectionParameters(string address, object callbackContext, X509Certificate2 certificate)
        {
            // new Uri throws on a null or malformed address before either of the other properties
            // is set.
            this.Address = new Uri(address);
            this.CallbackContext = callbackContext;
            this.Certificate = certificate;
        }

        public Uri Address { get; protected set; }

        public object CallbackContext { get; protected set; }

        /// <summary>
        /// Umożliwia wymuszenie użycia konkretnego certyfikatu
        /// </summary>
        public X509Certificate2 Certificate { get; protected set; }
    }
}
