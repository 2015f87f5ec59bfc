/*
 * Invitation response values: Default 0, Accepted 1 and Rejected 2.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum InvitationStatus
    {
        Default = 0,
        Accepted = 1,
        Rejected = 2,
    }
}
