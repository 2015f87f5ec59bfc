/*
 * Discard flag with explicit values; Default 0 means not discarded.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum DiscardStatus
    {
        Default = 0,
        Discarded = 1,
    }
}
