/*
 * Specializes the generic FilterableList for UserVM items without adding behavior; both
 * constructors pass every argument straight to the base, one taking lists of group names and
 * sortings, the other a single group, sort and live-filter setup.
 */
using Bravinex.Communicator.Infrastructure.Model.Controls;
using System.Collections.Generic;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class FilterableUsers : FilterableList<UserVM>
    {
        public FilterableUsers(ICollection<UserVM> items, List<string> groupNames, List<Sorting> sortings) : base(items, groupNames, sortings) { }
        public FilterableUsers(ICollection<UserVM> items, string groupName = null, string sortName = null, bool desc = false, bool isLiveFiltering = false, string liveFilterProp = null) : base(items, groupName, sortName, desc, isLiveFiltering, liveFilterProp) { }
    }
}
