/*
 * Represents the signed-in user, adding the list of statuses they can choose from, which is
 * fetched from StatusInfo each time the property is read.
 */
using System.Collections.Generic;
using System.Windows;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class MyselfVM : UserVM
    {
        public MyselfVM(ExtendedUser user, UserService service) : base(user, service)
        {
        }

        public IEnumerable<StatusInfo> AvalibleStatuses => StatusInfo.AvalibleStatuses();
    }
}
