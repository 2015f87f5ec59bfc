/*
 * Severity levels with explicit values, from Default 0 up to Error 3.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum InformationType
    {
        Default = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
    }
}
