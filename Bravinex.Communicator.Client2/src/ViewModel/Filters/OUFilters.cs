/*
 * Extension predicate for searching ExtendedOU items by name. It matches when searchText occurs
 * anywhere in Name, using an ordinal comparison that ignores case, so "sal" matches "Sales".
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model;
using System;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Filters
{
    public static class OUFilters
    {
        public static bool NameContains(this ExtendedOU user, string searchText)
        {
            return user.Name.Contains(searchText, StringComparison.OrdinalIgnoreCase);
        }
    }
}
