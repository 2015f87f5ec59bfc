/*
 * Makes a user usable as a row in the grouped recent list: favorites are grouped under a fixed
 * label and rows sort by display name.
 */
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class RecentUserItemVM: UserVM, IGroupItem
    {
        public RecentUserItemVM(ExtendedUser user, UserService service = null): base(user, service)
        {
        }

        /// <summary>
        /// The new modifier hides the base property, so only code typed as this class or IGroupItem
        /// sees the favorite label; the setter ignores values.
        /// </summary>
        public new string GroupName
        {
            get { if (user.IsFavorite)
                    return "Moje kontakty";
                return base.GroupName;
            }

            set { }
        }
        public bool IsVisible { get; set; }

        public string SortValue { get { return base.DisplayName; } set {} }
    }
}
