/*
 * Conversation view that adds an author and a recipient list to a conversation built from its
 * database entity.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using System.Collections.Generic;

namespace Bravinex.Communicator.Management.Models
{
    public class ConversationExtended : Conversation
    {
        public User Author { get; set; }
        public List<User> Recipients { get; set; }

        /// <summary>
        /// Only Author is set here, so Recipients stays null until a caller assigns it.
        /// </summary>
        public ConversationExtended(EFConversation conversation, User author) : base(conversation)
        {
            this.Author = author;
        }
    }
}
