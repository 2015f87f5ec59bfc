using System.Runtime.Serialization;
using System.ServiceModel.Channels;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// The user name and password a client sends with every call to the messenger, in a message
    /// header of their own, for the server's validator to decide the call's user. (Mono's WCF has
    /// no message security to carry them.) On the Windows login address the user name is the
    /// Windows account and the password is empty.
    /// </summary>
    [DataContract(Namespace = Namespace)]
    public class CredentialsHeader
    {
        public const string Name = "Credentials";
        public const string Namespace = "urn:bravinex:communicator";

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        public MessageHeader ToHeader()
        {
            return MessageHeader.CreateHeader(Name, Namespace, this);
        }

        /// <summary>
        /// The credentials a message carries, or null when it has none.
        /// </summary>
        public static CredentialsHeader From(MessageHeaders headers)
        {
            var index = headers.FindHeader(Name, Namespace);
            return index < 0 ? null : headers.GetHeader<CredentialsHeader>(index);
        }
    }
}
