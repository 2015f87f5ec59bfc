using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    public static class WindowTools
    {
        /// <summary>
        /// Whether the application has a window of this type open (with this name, when one is
        /// given).
        /// </summary>
        public static bool IsWindowOpen<T>(string name = "") where T : Window
        {
            var windows = Application.Current.Windows.OfType<T>();
            return string.IsNullOrEmpty(name) ? windows.Any() : windows.Any(w => w.Name == name);
        }
    }
}
