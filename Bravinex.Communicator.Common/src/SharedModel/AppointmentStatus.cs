/*
 * Appointment state with explicit values; Default 0 is the state that is not Canceled.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum AppointmentStatus
    {
        Default = 0,
        Canceled = 1,
    }
}
