/*
 * Conversation states, declared in order, with NotStarted as 0.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum ConversationStatus
    {
        NotStarted,
        Active,
        Ended,
        Archivized
    }
}
