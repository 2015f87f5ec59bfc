using System;
using System.Threading.Tasks;
using System.Windows;

namespace Bravinex.Communicator.Infrastructure.MVVM
{
    /// <summary>
    /// Shows a dialog's content in a window of its own, owned by the main window. When the
    /// content's DataContext is an IResultWindow, the window takes its title and startup location
    /// from it and closes when it returns a result; the task gives that result, or false when the
    /// window was closed without one.
    /// </summary>
    public class ResultWindow
    {
        public bool IsOpened { get; private set; }

        public Task<object> Show(FrameworkElement content)
        {
            var result = new TaskCompletionSource<object>();
            var resultSource = content.DataContext as IResultWindow;
            var owner = Application.Current?.MainWindow;

            var window = new Window
            {
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                Title = resultSource?.WindowsTitle,
                WindowStartupLocation = resultSource?.StartupLocation ?? WindowStartupLocation.CenterOwner
            };

            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }

            EventHandler<object> returned = (sender, value) =>
            {
                result.TrySetResult(value);
                window.Close();
            };

            if (resultSource != null)
            {
                resultSource.ResultReturned += returned;
            }

            window.Closed += (sender, e) =>
            {
                if (resultSource != null)
                {
                    resultSource.ResultReturned -= returned;
                }

                // The content goes back to no parent, so the same view can be shown again.
                window.Content = null;
                this.IsOpened = false;
                result.TrySetResult(false);
            };

            this.IsOpened = true;
            window.Show();
            return result.Task;
        }
    }
}
