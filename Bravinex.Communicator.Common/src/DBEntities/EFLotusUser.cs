/*
 * EFUser subtype that adds no members, only a distinct type.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    public class EFLotusUser : EFUser
    {
    }
}
