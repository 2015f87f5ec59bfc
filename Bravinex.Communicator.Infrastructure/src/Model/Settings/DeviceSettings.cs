namespace Bravinex.Communicator.Infrastructure.Model.Settings
{
    /// <summary>
    /// The microphone and camera the conferences use, as positions in the device lists.
    /// </summary>
    public class DeviceSettings
    {
        /// <summary>
        /// The VideoQuality that means "not chosen yet": the settings page then takes the server's
        /// ClientSettings.VideoQuality.
        /// </summary>
        public const int UnsetVideoQuality = 3;

        public DeviceSettings()
        {
            this.LoadDefaults();
        }

        public int SelectedAudioDeviceIndex { get; set; }

        public int SelectedVideoDeviceIndex { get; set; }

        public int SelectedVideoSizeIndex { get; set; }

        public int VideoQuality { get; set; }

        /// <summary>
        /// The first devices, the first size, and the quality left to the server.
        /// </summary>
        public void LoadDefaults()
        {
            this.SelectedAudioDeviceIndex = 0;
            this.SelectedVideoDeviceIndex = 0;
            this.SelectedVideoSizeIndex = 0;
            this.VideoQuality = UnsetVideoQuality;
        }
    }
}
