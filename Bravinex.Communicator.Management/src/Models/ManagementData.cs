using System;
using System.IO;

namespace Bravinex.Communicator.Management.Models
{
    /// <summary>
    /// Where the console keeps its files: App_Data beside its binaries, which is also the
    /// DataDirectory the code reads (settings.txt with the server's address, test.txt, the log).
    /// </summary>
    public static class ManagementData
    {
        public static string GetDataPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data");
        }

        /// <summary>
        /// The console's own settings (ConsoleSettings).
        /// </summary>
        public static string GetCommunicatorSettingsPath()
        {
            return Path.Combine(GetDataPath(), "ConsoleSettings.xml");
        }

        /// <summary>
        /// The hosting settings: "server.urls", the address the console listens at.
        /// </summary>
        public static string GetSettingsPath()
        {
            return Path.Combine(GetDataPath(), "hosting.json");
        }
    }
}
