/*
 * A Prism interaction request that also records do-not-disturb and whether the system confirmed
 * it.
 */
using Prism.Interactivity.InteractionRequest;

namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    public interface INotificationConfirmation : IConfirmation, INotification
    {
        bool DoNotDisturbUser { get; set; }
        bool ConfirmedBySystem { get; set; }
    }
}
