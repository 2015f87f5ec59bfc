/*
 * Lists welcome messages from the communicator service, with optional filtering and paging. The
 * query is built on a new RemoteRepository with author and images included, then narrowed by each
 * filter value that is set. It runs only when counted or listed, so every condition is evaluated
 * by the service.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;
using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.ViewModels;
using Remote.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Management.Services
{
    public class WelcomeMessageService
    {
        MessengerClient client = null;

        public WelcomeMessageService(MessengerClient client)
        {
            this.client = client;

        }

        public Paged<List<WelcomeMessage>> GetWelcomeMessages(WelcomeMessageFilterVM filter, PagingInfo paging = null)
        {
            RemoteRepository repository = new RemoteRepository(client.messenger);
            var messages = repository.WelcomeMessages
                .Include<EFWelcomeMessage, EFUser>(x => x.Author).Include<EFWelcomeMessage, List<EFImage>>(x => x.Images);
            // filter itself must not be null. Each unset field leaves its condition out, and both
            // date bounds are inclusive.
            if (!string.IsNullOrEmpty(filter.Text))
            {
                messages = messages.Where(m => m.Text.Contains(filter.Text));
            }
            if (filter.DateFrom.HasValue)
            {
                messages = messages.Where(x => x.Date >= filter.DateFrom);
            }
            if (filter.DateTo.HasValue)
            {
                messages = messages.Where(x => x.Date <= filter.DateTo);
            }
            if (filter.IsActive.HasValue)
            {
                messages = messages.Where(x => x.IsActive == filter.IsActive);
            }
            if (paging != null)
            {
                // These are two extra remote queries: TotalItemsUnlimited counts every welcome
                // message and ignores the filters, while TotalItems counts only the matching ones.
                paging.TotalItemsUnlimited = repository.WelcomeMessages.Count();
                paging.TotalItems = messages.Count();
                // Pages are 1-based and newest first, so page 3 with 10 per page skips 20 and
                // takes 10. Without paging, no ordering is applied and all matches are returned.
                messages = messages.OrderByDescending(c => c.Date)
                    .Skip(((paging.CurrentPage - 1) * paging.ItemsPerPage))
                    .Take(paging.ItemsPerPage);
            }
            // paging is passed through as given, including null.
            return new Paged<List<WelcomeMessage>>(messages.ToList().ConvertAll(c => new WelcomeMessage(c)), paging);
        }

    }
}
