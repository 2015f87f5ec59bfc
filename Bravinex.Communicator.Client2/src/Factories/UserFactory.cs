/*
 * Creates user view models that share the user service, conversation repository and Prism region
 * manager given to the constructor. The constructor also publishes the factory through the static
 * Instance that ParticipantFactory calls.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.Factories
{
    public class UserFactory
    {
        private UserService service;
        private ConversationRepository convRepo;
        private RegionManager manager;
        public static UserFactory Instance { get; private set; }
        
        public UserFactory(UserService service, ConversationRepository convRepo, RegionManager manager)
        {
            this.service = service;
            this.convRepo = convRepo;
            this.manager = manager;
            Instance = this;
        }

        public UserVM Create(ExtendedUser user) 
        {
            return new UserVM(user, service, convRepo, manager);
        }
        /// <summary>
        /// The id is resolved through UserService.GetUser, and its result is passed straight to the
        /// view model with no check for an unknown id.
        /// </summary>
        public UserVM Create(string userId)
        {
            return new UserVM(service.GetUser(userId), service, convRepo, manager);
        }
    }
}
