using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.DAL.Concrete;
using System.IO;

namespace Bravinex.Communicator.Server.Model.Setting
{
    /// <summary>
    /// The server's settings, kept in settings.xml in the server's data folder; a missing file
    /// starts from the defaults and is written at once. The global administration key is kept in
    /// the database's config table instead, as the XML file leaves it out.
    /// </summary>
    public class SettingsManager
    {
        private const string SecretKeyName = "GlobalAdministration.SecretKey";
        private readonly XMLSerializer<Settings> serializer;

        public SettingsManager()
        {
            serializer = new XMLSerializer<Settings>(Path.Combine(ServerData.GetPath(), "settings.xml"));
            Settings = serializer.Load();
            if (Settings == null)
            {
                Settings = new Settings();
                serializer.Save(Settings);
            }
        }

        public Settings Settings { get; private set; }

        /// <summary>
        /// Reads what the settings keep in the database; call once the database can be reached.
        /// </summary>
        public void LoadFromDatabase()
        {
            using (var config = new EFConfigRepository())
            {
                Settings.GlobalAdministration.SecretKey = config.GetByName(SecretKeyName)?.Value;
            }
        }

        public void Save()
        {
            serializer.Save(Settings);
            using (var config = new EFConfigRepository())
            {
                var entry = config.GetByName(SecretKeyName);
                if (entry == null)
                {
                    config.Add(new EFConfig(SecretKeyName, Settings.GlobalAdministration.SecretKey));
                }
                else if (entry.Value != Settings.GlobalAdministration.SecretKey)
                {
                    entry.Value = Settings.GlobalAdministration.SecretKey;
                    config.Update(entry);
                }
            }
        }

        /// <summary>
        /// Keeps the licence key as given; nothing here reads it.
        /// </summary>
        public void UpdateLicense(string key)
        {
            Settings.LicenseSettings.CDParam = key;
        }
    }
}
