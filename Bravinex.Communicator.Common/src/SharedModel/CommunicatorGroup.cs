/*
 * User groups with explicit numeric values, from Normal 0 to GlobalAdmin 3.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum CommunicatorGroup
    {
        Normal = 0,
        Admin = 1,
        Operator = 2,
        GlobalAdmin = 3
    }
}
