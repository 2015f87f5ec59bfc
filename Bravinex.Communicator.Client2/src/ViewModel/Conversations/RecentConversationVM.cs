/*
 * Presents a conversation as an item in the recent conversations list. Every item reports the same
 * fixed group name and sorts by the base class's ShortDate; assignments to either property are
 * ignored.
 */
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class RecentConversationVM : ConversationVM, IGroupItem
    {
        public RecentConversationVM(ExtendedConversation model, UserService service, bool populate = false) : base(model, service, populate)
        {
        }

        public string GroupName { get => "Ostatnie rozmowy"; set { } }
        public bool IsVisible { get; set; }
        public string SortValue { get => ShortDate; set { } }
    }
}
