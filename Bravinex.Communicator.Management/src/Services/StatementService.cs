/*
 * Builds a filtered, optionally paged query over statements reached through the client's messenger
 * and returns the results with their paging details. Filters are added to the query one at a time.
 * When paging is given, the totals are written into it before the query is sliced, so the caller
 * gets the counts back in that same object.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Shared.Models;
using Bravinex.Communicator.Management.Models;
using Bravinex.Communicator.Management.ViewModels;
using Remote.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Management.Services
{
    public class StatementService
    {
        private MessengerClient client;

        public StatementService(MessengerClient client)
        {
            this.client = client;
        }

        public Paged<List<Statement>> GetStatements(StatementFilterVM filter, PagingInfo paging = null)
        {
            RemoteRepository repo = new RemoteRepository(client.messenger);
            var q = repo.Statements
                .Include(x => x.Author);

            if (!string.IsNullOrEmpty(filter.Text))
                q = q.Where(m => m.Content.Contains(filter.Text));

            if (filter.DateFrom.HasValue)
                q = q.Where(x => x.Created >= filter.DateFrom);

            if (filter.DateTo.HasValue)
                q = q.Where(x => x.Created <= filter.DateTo);

            if(filter.IsImportant != null)
                q = q.Where(x => x.IsImportant == filter.IsImportant);

            if(!string.IsNullOrEmpty(filter.AuthorDisplayName))
                q = q.Where(p => p.Author.DisplayName.Contains(filter.AuthorDisplayName));

            if (paging != null)
            {
                // Counts every statement and ignores the filters.
                paging.TotalItemsUnlimited = repo.Statements.Count();

                // Counts only the filtered matches, taken before Skip and Take cut out one page.
                paging.TotalItems = q.Count();

                // Pages start at 1, so page 3 with 20 per page skips 40 and takes 20, newest
                // first; without paging, no order is applied here.
                q = q.OrderByDescending(c => c.Created)
                    .Skip((paging.CurrentPage - 1) * paging.ItemsPerPage)
                    .Take(paging.ItemsPerPage);
            }

            // The paging argument passes through as given, even when it is null.
            return new Paged<List<Statement>>(
                q.ToList().ConvertAll(c => new Statement(c))
                , paging);
        }
    }
}
