/*
 * A tree node for a user entry, holding any object and a name, with nothing added to NodeVM.
 */
using Bravinex.Communicator.Client2.ViewModel;
using Bravinex.Communicator.Common.DTO;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class OUUserVM : NodeVM<object>
    {
        public OUUserVM(object node, string name) : base(node, name)
        {
            
        }
    }
}
