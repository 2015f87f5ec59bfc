/*
 * Confirmable notification for an invitation that builds its view model through the shared
 * MessageFactory. The safe cast leaves Message null whenever the factory returns anything other
 * than an InvitationMessageVM.
 */
using Prism.Mvvm;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Client2.ViewModel.Messages;
using Bravinex.Communicator.Client2.Factories;

namespace Bravinex.Communicator.Client2.ViewModel.Notification
{
    public class InvitationNotification : ConfirmableNotification
    {

        private InvitationMessageVM message;
        public InvitationMessageVM Message
        {
            get { return message; }
            set
            {
                SetProperty(ref message, value);
            }
        }


        public InvitationNotification(Message message, string title) : base(title)
        {
            Message = MessageFactory.Instance.Create(message) as InvitationMessageVM;
        }
    }
}
