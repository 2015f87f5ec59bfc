using System;
using System.IO;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// Keeps images as files in one folder, one file per key, so views can load them by URI.
    /// </summary>
    public class ImgCache
    {
        private readonly string path;

        public ImgCache(string path)
        {
            this.path = path;
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Writes the bytes under the key, replacing what the key held, and returns the file's URI.
        /// </summary>
        public Uri AddImage(string key, byte[] data)
        {
            var file = Path.Combine(path, key);
            File.WriteAllBytes(file, data);
            return new Uri(file);
        }
    }
}
