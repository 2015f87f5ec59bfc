// Stand-in for Microsoft.Deployment.WindowsInstaller (Windows Installer, absent on Linux): the
// parameter record of a query. The stand-in Database runs no query, so the values are not kept.
namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// The values that fill a query's '?' markers, in order.
    /// </summary>
    public class Record : System.IDisposable
    {
        /// <summary>A record for the given values.</summary>
        public Record(params object[] fields)
        {
        }

        /// <summary>Nothing to release: the record holds no installer handle.</summary>
        public void Dispose()
        {
        }
    }
}
