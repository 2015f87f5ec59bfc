/*
 * View model for system messages that adds nothing to MessageVM and passes the model and optional
 * service straight to the base.
 */
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Service;

namespace Bravinex.Communicator.Client2.ViewModel.Messages
{
    public class SystemMessageVM : MessageVM
    {
        public SystemMessageVM(SystemMessage model, UserService service=null) : base(model, service)
        {
        }
    }
}
