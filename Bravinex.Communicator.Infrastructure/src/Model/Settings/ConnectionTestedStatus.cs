/*
 * States of a connection test; explicit values keep stored or compared numbers stable.
 */
namespace Bravinex.Communicator.Infrastructure.Model.Settings
{
    public enum ConnectionTestedStatus
    {
        NoTested = 0,
        Testing = 1,
        Ok = 2,
        Failed = 3
    }
}
