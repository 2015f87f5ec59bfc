/*
 * Builds system notices for a user leaving or joining a conversation. Each call returns a new
 * Message whose Text is a Polish sentence with the user filled in.
 */
namespace Bravinex.Communicator.Server.Model
{
    using Common.DTO;

    public static class MsgSettings
    {
        public static class DefaultMessage
        {
            public static Message UserLeftConversation(User u)
            {
                var msg = new Message();
                // {0} is filled from the user's ToString, and a null user gives an empty name.
                msg.Text = string.Format("Użytkownik {0} opuścił konwersacje.", u);
                return msg;
            }

            public static Message UserJoinedConversation(User u)
            {
                var msg = new Message();
                msg.Text = string.Format("Użytkownik {0} przyłączył się do konwersacji.", u);
                return msg;
            }
            
        }
    }
}
