/*
 * Message copy that carries its author object. The constructor copies the id, author id, date,
 * status and text from the given message and attaches the author.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;

namespace Bravinex.Communicator.Management.Models
{
    public class MessageExtended : Message
    {
        public User Author { get; set; }
        public MessageExtended(Message msg, User author)
        {
            this.MessageId = msg.MessageId;
            this.AuthorId = msg.AuthorId;
            this.Date = msg.Date;
            this.Status = msg.Status;
            this.Text = msg.Text;

            this.Author = author;
        }
    }
}
