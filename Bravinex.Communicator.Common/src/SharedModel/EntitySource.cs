/*
 * Origin of an entity: either synchronization or a user.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum EntitySource
    {
        Synchronization,
        User
    }
}
