// Stand-in for Microsoft.Deployment.WindowsInstaller (Windows Installer, absent on Linux): reading
// an MSI database (an OLE compound file) is out of reach, so this is a plain stand-in. It opens
// the file, throwing InstallerException when it is missing or cannot be opened in the mode asked
// for; ExecuteScalar answers null (so a Property query finds no row) and Execute changes nothing
// (so an UPDATE leaves the file as it was).
using System;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// An installer database file, held open until disposed. Queries run against no tables: see
    /// <see cref="ExecuteScalar"/> and <see cref="Execute"/>.
    /// </summary>
    public class Database : IDisposable
    {
        private FileStream file;

        /// <summary>Opens the file read only.</summary>
        public Database(string filePath)
            : this(filePath, DatabaseOpenMode.ReadOnly)
        {
        }

        /// <summary>Opens the file in the given mode (Direct opens it for reading and writing).</summary>
        public Database(string filePath, DatabaseOpenMode openMode)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(nameof(filePath));
            }

            FileAccess access = openMode == DatabaseOpenMode.ReadOnly ? FileAccess.Read : FileAccess.ReadWrite;
            try
            {
                file = new FileStream(filePath, FileMode.Open, access, FileShare.Read);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                throw new InstallerException("Cannot open the installer database " + filePath + ": " + e.Message, e);
            }
        }

        /// <summary>Always null: the stand-in reads no tables, so no query finds a row.</summary>
        public object ExecuteScalar(string sql, Record record)
        {
            CheckOpen();
            return null;
        }

        /// <summary>Does nothing: the stand-in writes no tables.</summary>
        public void Execute(string sql, Record record)
        {
            CheckOpen();
        }

        /// <summary>Closes the file.</summary>
        public void Dispose()
        {
            file?.Dispose();
            file = null;
        }

        private void CheckOpen()
        {
            if (file == null)
            {
                throw new ObjectDisposedException(nameof(Database));
            }
        }
    }
}
