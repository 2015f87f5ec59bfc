using System;
using System.IO;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// Writes each message straight to a file, one time-stamped line per message; callers on
    /// several threads take turns. Without append the file starts empty.
    /// </summary>
    public class SimpleLogger
    {
        private readonly string path;
        private readonly object fileLock = new object();

        public SimpleLogger(string path, bool append)
        {
            this.path = path;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            if (!append)
            {
                File.WriteAllText(path, string.Empty);
            }
        }

        public void LogMessage(string message)
        {
            lock (fileLock)
            {
                File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
            }
        }
    }
}
