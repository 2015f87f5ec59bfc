/*
 * Serves client auto-update. GetConfig reports the client settings, current client version and
 * main service port, and DownloadInstaller streams the configured installer package from the
 * client packages folder.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Updater;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Server.Model.Clients;
using Bravinex.Communicator.Server.Model.Conversations;
using Bravinex.Communicator.Server.Model.Setting;
using Bravinex.Communicator.Server.Service;
using Bravinex.Communicator.Server.Service.ITManager;
using System.IO;
using System.ServiceModel.Web;

namespace Bravinex.Communicator.Server
{
    public class ServiceUpdater : IServiceUpdater
    {
        private SettingsManager settingsManager;

        public ServiceUpdater(SettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
        }

        public Stream DownloadInstaller()
        {
            ClientSettings clientSettings = settingsManager.Settings.ClientSettings;
            // Returns null when auto-update is off or no file name is configured; otherwise the
            // file is opened, which throws if it is missing.
            if (clientSettings.AutoUpdate == false || clientSettings.AutoUpdateFileName == null)
                return null;

            string path = Path.Combine(ServerData.GetClientPackagesDir(), clientSettings.AutoUpdateFileName);
            // Must run inside a web operation, where it marks the response as binary; the opened
            // stream is handed to the caller to send and close.
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/octet-stream";
            return File.OpenRead(path);
        }

        public UpdaterConfig GetConfig()
        {
            return new UpdaterConfig
            {
                ClientSettings = settingsManager.Settings.ClientSettings,
                CurrentClientVersion = settingsManager.Settings.ClientSettings.CurrentVersion,
                ServicePort = settingsManager.Settings.ServerSettings.MainPort
            };
        }
    }
}
