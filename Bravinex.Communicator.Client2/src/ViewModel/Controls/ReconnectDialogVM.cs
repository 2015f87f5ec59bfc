/*
 * Backs the reconnect dialog; its cancel command stops reconnecting by running the same
 * application logout that the account panel's logout command uses.
 */
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Controls
{
    public class ReconnectDialogVM : BindableBase
    {
        public DelegateCommand CancelCommand { get; set; }

        public ReconnectDialogVM()
        {
            CancelCommand = new DelegateCommand(CancelReconnect);
        }

        private void CancelReconnect()
        {
            Bootstraper.Instance.Logout(true);
        }
    }
}
