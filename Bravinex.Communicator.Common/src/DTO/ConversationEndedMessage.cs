using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// Tells a conversation's participants that the server ended it.
    /// </summary>
    [DataContract]
    public class ConversationEndedMessage : SystemMessage
    {
    }
}
