/*
 * Base for participant view models, whose subclasses supply the read-only DisplayName.
 */
using Bravinex.Communicator.Infrastructure.Model.Users;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Users
{
    public abstract class ParticipantVM : BindableBase
    {
        public virtual string DisplayName { get; }
    }
}
