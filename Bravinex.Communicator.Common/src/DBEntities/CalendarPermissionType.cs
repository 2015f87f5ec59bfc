/*
 * Calendar permission levels; they have no explicit values, so Read is 0 and None is 2.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    public enum CalendarPermissionType
    {
        Read,
        Details,
        None
    }
}
