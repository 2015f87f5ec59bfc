/*
 * Confirmable notification about a conference, titled with the leader's display name and keeping
 * the leader for binding. A null leader gives a null title through the null-conditional access
 * instead of throwing.
 */
using Prism.Mvvm;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Client2.ViewModel.Messages;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.ViewModel.Users;

namespace Bravinex.Communicator.Client2.ViewModel.Notification
{
    public class ConferenceNotification : ConfirmableNotification
    {

        private UserVM leader;
        public UserVM Leader
        {
            get { return leader; }
            set
            {
                SetProperty(ref leader, value);
            }
        }

        public ConferenceNotification(UserVM leader) : base(leader?.DisplayName)
        {
            Leader = leader;
        }

    }
}
