/*
 * Extension predicates that take object so they can act as generic list filters over UserVM items.
 * NameContains runs a substring test on DisplayName that ignores case, and IsFavorite gives false
 * for anything that is not a UserVM. IsInGroup compares GroupName by plain string equality, so a
 * non-UserVM item matches only when groupName is null.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using System;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel.Filters
{
    public static class UserFilters
    {
        public static bool NameContains(this object user, string searchText)
        {
            return (user as UserVM).DisplayName.Contains(searchText, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsFavorite(this object user)
        {
            return (user as UserVM)?.IsFavorite ?? false;
        }

        public static bool IsInGroup(this object user, string groupName)
        {
            return (user as UserVM)?.GroupName == groupName;
        }
    }
}
