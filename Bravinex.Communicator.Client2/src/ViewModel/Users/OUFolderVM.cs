/*
 * A tree node for an organizational folder, holding any object and a name, with nothing added to
 * NodeVM.
 */
using Bravinex.Communicator.Client2.ViewModel;
using Bravinex.Communicator.Common.DTO;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public class OUFolderVM : NodeVM<object>
    {
        public OUFolderVM(object node, string name) : base(node, name)
        {
            
        }
    }
}
