using System;
using System.IO;
using System.Xml.Serialization;

namespace Bravinex.AssetInventoryWS.Configuration
{
    public class ServerSettingsBuilder
    {
        /// <summary>
        /// The settings file, beside the exe.
        /// </summary>
        public const string FileName = "ServerSettings.xml";

        public ServerSettings ReadFile()
        {
            using (var stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName)))
            {
                return (ServerSettings)new XmlSerializer(typeof(ServerSettings)).Deserialize(stream);
            }
        }
    }
}
