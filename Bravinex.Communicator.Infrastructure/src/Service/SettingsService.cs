/*
 * Loads, merges and saves the client's settings file in local app data and exposes its sections as
 * properties. The constructor loads the local file, falls back to a first-time file from the
 * program directory or to defaults, and writes the result back. Initialize then fetches the
 * client, server and video settings held on the server, copies them into the sections and saves
 * again, so it has to run once the service client can answer. Instance refers to the service most
 * recently constructed or initialized.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Settings;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Infrastructure.Service.Tools;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class SettingsService : IService, IInitializable
    {
        #region Public Properties

        /// <summary>
        /// These properties are null only while settings is null, and LoadSettings always leaves it
        /// non-null.
        /// </summary>
        public ConnectionSettings Connection { get => this.settings?.Connection; }
        public DeviceSettings Devices { get => this.settings?.Devices; }
        public OtherSettings Others { get => this.settings?.General; }
        public VideoConferenceSettings Video { get => this.settings?.VideoConference; }
        /// <summary>
        /// The setter is ignored while settings is null.
        /// </summary>
        public ClientSettings Client { get => this.settings?.Client; set { if (this.settings != null) this.settings.Client = value; } }

        public static SettingsService Instance { get; private set; }

        #endregion Public Properties

        #region Private Fields

        private readonly string settingsPath;
        private XMLSerializer<MainSettings> serializer;
        private MainSettings settings;
        private ServiceClient client;

        #endregion Private Fields

        #region Public Constructors

        public SettingsService(ServiceClient client)
        {
            this.client = client;
            this.settings = new MainSettings();
            this.settingsPath = Path.Combine(LocalData.GetPath(), "settings.xml");
            this.serializer = new XMLSerializer<MainSettings>(this.settingsPath);

            this.LoadSettings();
            Instance = this;
        }

        #endregion Public Constructors

        #region Public Methods

        public void LoadDefaults()
        {
            this.Connection.LoadDefaults();
            this.Devices.LoadDefaults();
            this.Others.LoadDefaults();
        }

        public void Initialize()
        {
            Instance = this;
            var all = this.client.Call(c => c.GetAllClientSettings(), 0);
            var serverDto = all.ServerSettings;
            var videoSettings = all.VideoSettings;

            this.Client = all.ClientSettings;
            // The server's custom download path is kept in the General section, next to the local
            // options.
            this.settings.General.ServerCustomDownloadPath = all.ClientSettings.CustomFileSavePath;

            this.Connection.DownloadPort = serverDto.DownloadPort;
            this.Connection.ConferencePort = serverDto.ConferencingPort;
            // Credentials may be saved only when the server settings do not disable this.
            this.Connection.CanSaveCredentials = !this.Client.DisableSavingCredentials;
            // Only active profiles are kept, and a null list from the server stays null.
            this.Video.CameraProfiles = videoSettings.CameraProfiles?.Where(c => c.IsActive)?.ToList();
            this.Video.ScreenCaptureProfiles = videoSettings.ScreenCaptureProfiles?.Where(c => c.IsActive)?.ToList();

            this.Video.LoadDefaults();
            this.Save();
        }

        private void IconRenamer()
        {
            if (this.Client.IconName != "Bravinex Communicator")
            {
                var commonDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                var userDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                if (File.Exists(this.Others.LastDesktopIconLocation))
                {
                    var newPath = Path.Combine(userDesktopPath, this.Client.IconName + ".lnk");
                    File.Move(this.Others.LastDesktopIconLocation, newPath);
                    this.Others.LastDesktopIconLocation = newPath;
                }

                if (File.Exists(this.Others.LastCommonDesktopIconLocation))
                {
                    var newPath = Path.Combine(commonDesktopPath, this.Client.IconName + ".lnk");
                    File.Move(this.Others.LastCommonDesktopIconLocation, newPath);
                    this.Others.LastCommonDesktopIconLocation = newPath;
                }
            }
        }

        public void Dispose()
        {
        }

        public string GetProgramDirectory()
        {
            // On a 64-bit system the path points into the x86 Program Files folder; otherwise it
            // points into Program Files.
            if (Environment.Is64BitOperatingSystem)
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Bravinex Projekt SA\\Bravinex.Communicator.Client");

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Bravinex Projekt SA\\Bravinex.Communicator.Client");
        }

        private void LoadSettings()
        {
            try
            {
                // If Load throws, settings keeps the empty MainSettings created by the
                // constructor. Only a null returned by Load leads to the first-time copy below.
                this.settings = this.serializer.Load();
            }
            catch { }

            var firstTimeSettingsPath = Path.Combine(this.GetProgramDirectory(), "firstTimeSettings2.xml");
            var serializer = new XMLSerializer<MainSettings>(firstTimeSettingsPath);
            var mainSettings = serializer.Load();

            // This branch runs when the installed file carries a later update time than the stored
            // one. In that case only its service address is taken over, and the stored time is set
            // to now. The next start then normally finds the stored time later and skips the
            // branch.
            if (this.settings != null && mainSettings != null && mainSettings.General.LastSettingsUpdateAfterInstallation > this.settings.General.LastSettingsUpdateAfterInstallation)
            {
                this.settings.General.LastSettingsUpdateAfterInstallation = DateTime.UtcNow;

                this.settings.Connection.ServiceAddress = mainSettings.Connection.ServiceAddress;

                this.Save();
            }

            if (this.settings == null && mainSettings != null)
            {
                try
                {
                    // The local file is overwritten with the first-time file and reloaded. Any
                    // failure is swallowed, which leaves settings null for the fallback below.
                    File.Copy(firstTimeSettingsPath, this.settingsPath, true);
                    this.settings = this.serializer.Load();
                    this.settings.General.LastSettingsUpdateAfterInstallation = DateTime.UtcNow;
                }
                catch (Exception) { }
            }

            if (this.settings == null)
            {
                this.settings = new MainSettings();
                // Defaults are applied only when neither file produced settings.
                this.LoadDefaults();
            }

            if (this.settings != null)
            {
                this.Save();
            }
        }

        public void Save()
        {
            // OnSave runs before the write and AfterSave after it, and each is told whether saving
            // credentials is disabled. Without client settings both steps are skipped, and the
            // connection section is written as it stands.
            if (this.Client != null)
            {
                this.Connection.OnSave(this.Client.DisableSavingCredentials);
            }

            this.serializer.Save(this.settings);

            if (this.Client != null)
            {
                this.Connection.AfterSave(this.Client.DisableSavingCredentials);
            }
        }

        public string GetProgramVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return $"{version.Major}.{version.Minor}";
        }

        public void Reset()
        {
            // The connection, device and general sections are reset to their defaults and then
            // written to disk right away.
            this.LoadDefaults();
            this.Save();
        }

        #endregion Public Methods
    }
}
