/*
 * Holds no state and defines no members beyond an empty parameterless constructor.
 */
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.RecentContacts;

namespace Bravinex.Communicator.Client2.ViewModel.Filters
{
    public class ConversationFilters
    {
        public ConversationFilters()
        {

        }
    }
}
