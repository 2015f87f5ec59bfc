/*
 * A Message subtype for notices raised by the system, carrying an InformationType; the KnownType
 * attribute lets the serializer accept User objects reached from this message.
 */
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Common.DTO
{
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(User))]
    public class SystemMessage : Message
    {
        public SystemMessage() { }

        /// <summary>
        /// This constructor always sets the type to Information, while the parameterless one leaves
        /// the enum's default value.
        /// </summary>
        public SystemMessage(string text)
        {
            this.Text = text;
            this.MessageType = InformationType.Information;
        }

        [System.Runtime.Serialization.DataMember]
        public InformationType MessageType { get; set; }
    }
}
