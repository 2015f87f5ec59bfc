namespace Bravinex.Communicator.Server.Model.Conversations
{
    /// <summary>
    /// Given to the conversation manager, which makes its messages itself.
    /// </summary>
    public class MessageFactory
    {
    }
}
