using System.Collections.Concurrent;
using System.Threading;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// Queues messages and writes them to the file on a background thread of its own, so a caller
    /// never waits for the disk. The file is appended to.
    /// </summary>
    public class ThreadedLogger
    {
        private readonly SimpleLogger file;
        private readonly BlockingCollection<string> queue = new BlockingCollection<string>();

        public ThreadedLogger(string path)
        {
            file = new SimpleLogger(path, true);
            var writer = new Thread(Write) { IsBackground = true, Name = "ThreadedLogger" };
            writer.Start();
        }

        public void LogMessage(string message)
        {
            queue.Add(message);
        }

        private void Write()
        {
            foreach (var message in queue.GetConsumingEnumerable())
            {
                file.LogMessage(message);
            }
        }
    }
}
