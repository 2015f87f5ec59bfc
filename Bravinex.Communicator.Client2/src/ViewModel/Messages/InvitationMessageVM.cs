/*
 * Invitation message view model that looks up the model's invited user ids through UserService and
 * wraps each user with UserFactory into an observable Users collection for binding. The
 * constructor calls the service directly, so it needs a non-null service even though the parameter
 * defaults to null.
 */
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Service;
using System.Collections.ObjectModel;
using System.Linq;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Client2.ViewModel.Notification;
using Bravinex.Communicator.Client2.Factories;
using Prism.Mvvm;
using Bravinex.Communicator.Client2.ViewModel.Users;

namespace Bravinex.Communicator.Client2.ViewModel.Messages
{
    public class InvitationMessageVM : MessageVM
    {
        public ObservableCollection<UserVM> Users { get; set; }
        public InvitationMessageVM(InvitationMessage model, UserService service = null) : base(model, service)
        {
            var users = service.GetUsersByIds(model.InvitedUsersIds).ToList().ConvertAll(UserFactory.Instance.Create);
            this.Users = new ObservableCollection<UserVM>(users);
        }
    }
}
