/*
 * Maps a conversation's user list to one participant view model. Two or more users become a group,
 * and exactly one user is passed to the shared UserFactory. A null or empty list gives null.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using System.Collections.Generic;

namespace Bravinex.Communicator.Client2.Factories
{
    public class ParticipantFactory
    {
        private UserService service;

        public static ParticipantFactory Instance { get; private set; }

        
        public ParticipantFactory(UserService service) 
        {
            this.service = service;
            Instance = this;
        }

        public ParticipantVM Create(List<ExtendedUser> users) {
            int usersCount = users?.Count ?? 0;
            
            if (usersCount > 1) 
            {
                return new GroupVM(users);
            } 
            else if (usersCount > 0)
            {
                // This relies on a UserFactory having been constructed already, because Instance
                // is null until then.
                return UserFactory.Instance.Create(users[0]);
            }

            // usersCount == 0
            return null;
        }

    }
}
