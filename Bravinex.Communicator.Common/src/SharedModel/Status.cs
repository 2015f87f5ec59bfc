/*
 * Presence states; Offline is 0, the value of any unset status.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum Status
    {
        Offline,
        Busy,
        Away,
        Online
    }
}
