/*
 * Text message transfer object that adds nothing to Message and leaves all copying from EFMessage
 * to the base.
 */
using Bravinex.Communicator.Common.DBEntities;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract]
    [KnownType(typeof(User))]
    [KnownType(typeof(Message))]
    public class TextMessage : Message
    {
        public TextMessage()
        { 
        }

        public TextMessage(EFMessage message) : base(message) { }

    }
}
