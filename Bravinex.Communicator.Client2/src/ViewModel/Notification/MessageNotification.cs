/*
 * Confirmable notification for a message of any type. MessageFactory chooses the concrete
 * MessageVM for the given Message, and the result is stored without a cast, so whatever the
 * factory returns is kept. The title is passed on to the base notification.
 */
using Prism.Mvvm;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Client2.ViewModel.Messages;

namespace Bravinex.Communicator.Client2.ViewModel.Notification
{
    public class MessageNotification : ConfirmableNotification
    {

        private MessageVM message;
        public MessageVM Message
        {
            get { return message; }
            set
            {
                SetProperty(ref message, value);
            }
        }

        public MessageNotification(Message message, string title) :base(title)
        {
            var result = MessageFactory.Instance.Create(message);
            Message = result;
        }
    }
}
