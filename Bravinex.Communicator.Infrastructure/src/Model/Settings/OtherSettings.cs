using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Bravinex.Communicator.Infrastructure.Service;

namespace Bravinex.Communicator.Infrastructure.Model.Settings
{
    /// <summary>
    /// The general preferences: sounds, the download folder, conversation joining, idle time,
    /// colours and language. Sounds are file names in the program's Resources\Sounds folder, as
    /// NotificationService plays them.
    /// </summary>
    public class OtherSettings
    {
        /// <summary>
        /// Kept so a sound being tried out is not collected while it plays. Typed object so this
        /// class loads without WPF's PresentationCore (it is a MediaPlayer).
        /// </summary>
        private object playingSound;

        public OtherSettings()
        {
            this.LoadDefaults();
        }

        /// <summary>
        /// Positions in MaterialDesign's swatch list; null keeps the built-in palette.
        /// </summary>
        public int? SelectedPrimary { get; set; }

        public int? SelectedAccent { get; set; }

        public bool MessageSoundEnabled { get; set; }

        public bool CallSoundEnabled { get; set; }

        public bool AppointmetSoundEnabled { get; set; }

        public string MessageSoundPath { get; set; }

        public string CallSoundPath { get; set; }

        public string AppointmetSoundPath { get; set; }

        /// <summary>
        /// The user's folder for received files.
        /// </summary>
        public string DownloadPath { get; set; }

        /// <summary>
        /// The server's folder for received files (ClientSettings.CustomFileSavePath, which may
        /// hold %VARIABLES%); when not blank it is used instead of DownloadPath. It comes from the
        /// server at each login, so LoadDefaults leaves it.
        /// </summary>
        public string ServerCustomDownloadPath { get; set; } = string.Empty;

        public bool ConversationGrouping { get; set; }

        /// <summary>
        /// Whether a contact's conversation shows the messages of earlier conversations with the
        /// same people.
        /// </summary>
        public bool? JoinLastConversationsToContact { get; set; }

        /// <summary>
        /// How many earlier messages are enough when joining conversations.
        /// </summary>
        public int JoinedMessages { get; set; }

        /// <summary>
        /// Minutes without input after which the status turns Away.
        /// </summary>
        public int IdleTimeStatusChanging { get; set; }

        /// <summary>
        /// A position in AvalibleContactViewTypes.
        /// </summary>
        public int ContactViewType { get; set; }

        /// <summary>
        /// 0 = the system's language, 1 = Polish, 2 = English (the positions in AvalibleLanguages).
        /// </summary>
        public int? SelectedLanguage { get; set; }

        /// <summary>
        /// When true, others are not told that this user is typing.
        /// </summary>
        public bool? HideMyTyping { get; set; }

        /// <summary>
        /// Where the desktop shortcuts were put, so they follow a change of the client's name.
        /// </summary>
        public string LastDesktopIconLocation { get; set; }

        public string LastCommonDesktopIconLocation { get; set; }

        /// <summary>
        /// When the settings shipped with the installation were last taken over (UTC).
        /// </summary>
        public DateTime LastSettingsUpdateAfterInstallation { get; set; }

        /// <summary>
        /// The contact list's views, in the order of UserFilter.Grouping.
        /// </summary>
        [XmlIgnore]
        public List<string> AvalibleContactViewTypes => new List<string> { "Grupy", "Statusy", "Lista", "Drzewo" };

        [XmlIgnore]
        public List<string> AvalibleLanguages => new List<string> { "Systemowy", "Polski", "English" };

        /// <summary>
        /// The folder received files go to: the server's one, with its %VARIABLES% expanded, when
        /// it is set, else the user's one.
        /// </summary>
        public string GetDownloadPath()
        {
            if (!string.IsNullOrWhiteSpace(this.ServerCustomDownloadPath))
            {
                return Environment.ExpandEnvironmentVariables(this.ServerCustomDownloadPath);
            }

            return this.DownloadPath;
        }

        /// <summary>
        /// The file names in the program's Resources\Sounds folder, sorted; empty when there is no
        /// such folder.
        /// </summary>
        public List<string> GetAvalibleSounds()
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Sounds");
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }

            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToList();
        }

        /// <summary>
        /// Plays a sound once so the user can hear the one chosen; the one played before stops.
        /// </summary>
        public void PlaySound(string soundPath)
        {
            (this.playingSound as System.Windows.Media.MediaPlayer)?.Stop();
            this.playingSound = new NotificationService().PlaySound(soundPath, false);
        }

        public void LoadDefaults()
        {
            this.SelectedPrimary = null;
            this.SelectedAccent = null;
            this.MessageSoundEnabled = true;
            this.CallSoundEnabled = true;
            this.AppointmetSoundEnabled = true;
            this.MessageSoundPath = "message.wav";
            this.CallSoundPath = "call.wav";
            this.AppointmetSoundPath = "appointment.wav";
            this.DownloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            this.ConversationGrouping = true;
            this.JoinLastConversationsToContact = true;
            this.JoinedMessages = 50;
            this.IdleTimeStatusChanging = 5;
            this.ContactViewType = 0;
            this.SelectedLanguage = 0;
            this.HideMyTyping = false;
        }
    }
}
