/*
 * Notification about a user's status that also lets the user turn off further watching of that
 * contact. DisableNotificationCommand removes the user's id from UserWatcherService if it is
 * registered there. It then calls Confirm in either case, so the command completes the
 * notification even when the id was not being watched.
 */
using Prism.Mvvm;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Prism.Commands;
using Bravinex.Communicator.Infrastructure.Service;

namespace Bravinex.Communicator.Client2.ViewModel.Notification
{
    public class StatusNotification : ConfirmableNotification
    {

        private UserWatcherService service;

        public UserVM User { get; set; }

        public DelegateCommand DisableNotificationCommand { get; set; }

        public StatusNotification(UserVM userVM, UserWatcherService service) : base(userVM?.DisplayName)
        {
            this.service = service;
            User = userVM;
            DisableNotificationCommand = new DelegateCommand(DisableNotification);
        }

        private void DisableNotification()
        {
            if (service.HasSubject(User.Id))
            {
                service.RemoveSubject(User.Id);
            }
            Confirm();
        }
    }
}
