/*
 * Enumerates four stacking positions for a message: alone, top, bottom or center.
 */
using Bravinex.Communicator.Client2.Tools;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public enum MessageStackType
    {
        OnlyMessage,
        TopMessage,
        BottomMessage,
        CenterMessage
    }

}
