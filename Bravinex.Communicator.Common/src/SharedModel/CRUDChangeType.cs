/*
 * Kind of change reported for an entity: create, update or delete.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum CRUDChangeType
    {
        Create,
        Update,
        Delete
    }
}
