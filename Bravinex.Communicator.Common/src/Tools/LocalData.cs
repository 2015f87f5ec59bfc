using System;
using System.IO;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// Where the client keeps its own data (settings, image cache): a folder in the user's local
    /// application data, created when it is first asked for.
    /// </summary>
    public static class LocalData
    {
        public static string GetPath()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bravinex", "Communicator");
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
