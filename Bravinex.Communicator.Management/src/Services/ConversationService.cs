using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.ViewModels;
using Bravinex.Communicator.Shared.Models;
using Remote.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Management.Services
{
    public class ConversationService
    {
        private MessengerClient client;

        public ConversationService(MessengerClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// The conversations the filter keeps, newest first; each filter runs only when its value
        /// is set, and a null filter keeps them all.
        /// </summary>
        public Paged<List<ConversationExtended>> GetConversations(ConversationFilterVM filter, PagingInfo paging = null)
        {
            RemoteRepository repo = new RemoteRepository(client.messenger);
            var q = repo.Conversations
                .Include(x => x.Participants)
                .Include(x => x.Author)
                .Include(x => x.Messages);

            if (filter != null)
            {
                if (!string.IsNullOrEmpty(filter.Text))
                    q = q.Where(x => x.Messages.Any(m => m.Text.Contains(filter.Text)));

                if (filter.DateFrom.HasValue)
                    q = q.Where(x => x.TimeStarted >= filter.DateFrom);

                if (filter.DateTo.HasValue)
                    q = q.Where(x => x.TimeStarted <= filter.DateTo);

                if (!string.IsNullOrEmpty(filter.AuthorDisplayName))
                    q = q.Where(x => x.Author.DisplayName.Contains(filter.AuthorDisplayName));
            }

            if (paging != null)
            {
                paging.TotalItemsUnlimited = repo.Conversations.Count();
                paging.TotalItems = q.Count();
                q = q.OrderByDescending(c => c.TimeStarted)
                    .Skip((paging.CurrentPage - 1) * paging.ItemsPerPage)
                    .Take(paging.ItemsPerPage);
            }

            return new Paged<List<ConversationExtended>>(q.ToList().ConvertAll(c => new ConversationExtended(c, null)), paging);
        }
    }
}
