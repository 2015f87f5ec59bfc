/*
 * Bundles client, server and video settings into one object, filled either through the
 * three-argument constructor or one property at a time.
 */
namespace Bravinex.Communicator.Common.DTO
{
    public class AllClientSideSettings
    {
        public ClientSettings ClientSettings { get; set; }
        
        public ServerSettings ServerSettings { get; set; }

        public VideoSettings VideoSettings { get; set; }

        /// <summary>
        /// Leaves all three settings null until they are assigned.
        /// </summary>
        public AllClientSideSettings()
        { }

        public AllClientSideSettings(ClientSettings clientSettings, ServerSettings serverSettings, VideoSettings videoSettings)
        {
            ClientSettings = clientSettings;
            ServerSettings = serverSettings;
            VideoSettings = videoSettings;
        }
        
    }
}
