using System;
using System.IO;
using System.Xml.Serialization;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// Keeps one object of type T in an XML file. The extra types are the derived types the file
    /// may hold where T names their base.
    /// </summary>
    public class XMLSerializer<T> where T : class
    {
        private readonly string path;
        private readonly XmlSerializer serializer;

        public XMLSerializer(string path, params Type[] extraTypes)
        {
            this.path = path;
            this.serializer = new XmlSerializer(typeof(T), extraTypes);
        }

        /// <summary>
        /// Null when the file is missing or cannot be read as T, so callers fall back to defaults.
        /// </summary>
        public T Load()
        {
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the whole object, replacing the file; its folder is created when missing.
        /// </summary>
        public void Save(T value)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);
            using (var stream = File.Create(path))
            {
                serializer.Serialize(stream, value);
            }
        }
    }
}
