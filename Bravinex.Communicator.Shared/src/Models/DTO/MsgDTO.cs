/*
 * Carries a message's text content with the numeric id of the conversation it belongs to, both set
 * through the constructor.
 */
namespace Bravinex.Communicator.Shared.Models.DTO
{
    public class MsgDTO
    {
        public MsgDTO(int conversationId, string content)
        {
            this.ConversationId = conversationId;
            this.Content = content;
        }

        public int ConversationId
        {
            get;
            set;
        }
        public string Content
        {
            get;
            set;
        }
    }
}
