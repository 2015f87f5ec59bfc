/*
 * Holds the view model of a conference's leader for a dialog to bind to; the constructor sets it,
 * and it can be replaced later.
 */
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Conferences
{
    public class ConferenceDialogVM : BindableBase
    {
        public UserVM Leader { get; set; }

        public ConferenceDialogVM(UserVM leader)
        {
            Leader = leader;
        }
    }
}
