/*
 * Welcome-message copy built field by field from another welcome message: id, active flag, date,
 * title, text, author id and its Images value.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;

namespace Bravinex.Communicator.Management.Models
{
    public class WelcomeMessageExtended : WelcomeMessage
    {
        public WelcomeMessageExtended(WelcomeMessage message, User author)
        {

            this.MessageId = message.MessageId;
            this.IsActive = message.IsActive;
            this.Date = message.Date;
            this.Title = message.Title;
            this.Text = message.Text;
            this.Images = message.Images;
            this.AuthorId = message.AuthorId;
        }

    }

}
