using System.Diagnostics;
using Bravinex.Conferencing.Common.Abstract;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Writes log lines to the debug output.
    /// </summary>
    public class DebugLogger : ILogger
    {
        public void LogInfo(string message)
        {
            Debug.WriteLine(message);
        }

        public void LogError(string message)
        {
            Debug.WriteLine("ERROR: " + message);
        }
    }
}
