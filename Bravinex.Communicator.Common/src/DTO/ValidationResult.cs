/*
 * Two-valued outcome; Success is 0, the default of an unset field.
 */
namespace Bravinex.Communicator.Common.DTO
{
    public enum ValidationResult
    {
        Success,
        Failed
    }
}
