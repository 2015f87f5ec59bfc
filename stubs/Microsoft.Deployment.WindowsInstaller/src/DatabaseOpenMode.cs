// Stand-in for Microsoft.Deployment.WindowsInstaller (Windows Installer, absent on Linux): how a
// Database is opened.
namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// How a <see cref="Database"/> is opened.
    /// </summary>
    public enum DatabaseOpenMode
    {
        /// <summary>Read only; the mode of Database(string).</summary>
        ReadOnly = 0,

        /// <summary>Read and write, changes written at once.</summary>
        Direct = 2,
    }
}
