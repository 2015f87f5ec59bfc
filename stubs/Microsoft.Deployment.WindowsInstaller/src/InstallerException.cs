// Stand-in for Microsoft.Deployment.WindowsInstaller (Windows Installer, absent on Linux): the
// error a Database throws when its file cannot be opened.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// A Windows Installer error; the stand-in throws it when a database file cannot be opened.
    /// </summary>
    [Serializable]
    public class InstallerException : ExternalException
    {
        /// <summary>An error with the given message.</summary>
        public InstallerException(string message)
            : base(message)
        {
        }

        /// <summary>An error with the given message and cause.</summary>
        public InstallerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
