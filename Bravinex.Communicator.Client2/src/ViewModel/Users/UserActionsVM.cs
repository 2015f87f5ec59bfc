/*
 * Empty view model with no state or commands of its own.
 */
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class UserActionsVM : BindableBase
    {
        public UserActionsVM()
        {
        }
    }
}
