/*
 * Page view model that Prism navigation reuses. IsNavigationTarget accepts every request, so each
 * navigation lands on the same instance, and OnNavigatedTo rebuilds its state. On arrival it swaps
 * in an empty MessageList and reads a userIds list from the navigation parameters. When that list
 * is present, it passes the ids to the injected ConversationRepository to look up the recent
 * contact for those participants.
 */
using Bravinex.Communicator.Infrastructure.Model;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Messages;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class ActiveConversation2ViewModel : BindableBase, INavigationAware
    {
        private ConversationRepository repository;

        public ActiveConversation2ViewModel(ConversationRepository repository)
        {
            this.repository = repository;
        }

        public MessageListVM MessageList { get; private set; }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext context)
        {
            // A fresh list on each arrival drops the previous target's messages. The notification
            // is raised by hand because the private setter raises nothing.
            MessageList = new MessageListVM();
            RaisePropertyChanged(nameof(MessageList));
            var ids = IdsFromParameters(context);
            if (ids != null)
            {
                repository.GetRecentContactByParticipants(ids);
            }
        }

        private int? IdFromParameters(NavigationContext context)
        {
            if (int.TryParse(context.Parameters["id"] as string, out int id))
            {
                return id;
            }
            return null;
        }

        private List<string> IdsFromParameters(NavigationContext context)
        {
            // Yields null when the key is missing or holds anything other than a List<string>, and
            // OnNavigatedTo then skips the repository call.
            return context.Parameters["userIds"] as List<string>;
        }
    }
}
