/*
 * Holds two flags telling whether audio and video are active.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public class ConferenceUserSettings
    {
        public bool AudioIsActive { get; set; }

        public bool VideoIsActive { get; set; }
    }
}
