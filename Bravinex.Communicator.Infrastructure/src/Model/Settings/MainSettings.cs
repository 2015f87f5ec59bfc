using Bravinex.Communicator.Common.DTO;

namespace Bravinex.Communicator.Infrastructure.Model.Settings
{
    /// <summary>
    /// Everything the client keeps in its settings file (SettingsService writes it to
    /// settings.xml). A new object has every group but Client, which the server sends at login.
    /// </summary>
    public class MainSettings
    {
        public MainSettings()
        {
            this.Connection = new ConnectionSettings();
            this.Devices = new DeviceSettings();
            this.General = new OtherSettings();
            this.VideoConference = new VideoConferenceSettings();
        }

        public ConnectionSettings Connection { get; set; }

        public DeviceSettings Devices { get; set; }

        public OtherSettings General { get; set; }

        public VideoConferenceSettings VideoConference { get; set; }

        /// <summary>
        /// The server's rules for this client, as last received; null until the first login.
        /// </summary>
        public ClientSettings Client { get; set; }
    }
}
