using System.IO;
using Bravinex.Communicator.Common.Tools;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    /// <summary>
    /// The client's log: Logs\client.log in the client's local data folder, appended to by a
    /// background thread, so a caller never waits for the disk (and a process about to end gives
    /// it a moment to write).
    /// </summary>
    public static class LogTools
    {
        public static ThreadedLogger Logger { get; } = new ThreadedLogger(Path.Combine(LocalData.GetPath(), "Logs", "client.log"));
    }
}
