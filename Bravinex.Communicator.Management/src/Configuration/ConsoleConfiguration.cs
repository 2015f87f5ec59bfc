/*
 * Keeps one process-wide ConsoleSettings instance backed by an XML file at the communicator
 * settings path, loaded once by the static constructor. Update writes the file first and only then
 * replaces the in-memory copy.
 */
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Management.Helpers;
using Bravinex.Communicator.Management.Models;

namespace Bravinex.Communicator.Management.Configuration
{
    public class ConsoleConfiguration
    {
        public static ConsoleSettings ConsoleSettings { get; set; } 

        private static XMLSerializer<ConsoleSettings> serializer = new XMLSerializer<ConsoleSettings>(ManagementData.GetCommunicatorSettingsPath());

        static ConsoleConfiguration()
        {
            ConsoleSettings = serializer.Load();

            if(ConsoleSettings == null)
            {
                ConsoleSettings = ConsoleSettings.LoadDefaults();
                // Writing the defaults back means later starts load them from the file instead of
                // rebuilding them.
                serializer.Save(ConsoleSettings);
            }
        }

        public static void Update(ConsoleSettings model)
        {
            serializer.Save(model);
            ConsoleSettings = model;
        }
    }
}
