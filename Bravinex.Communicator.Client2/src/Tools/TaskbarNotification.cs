/*
 * Shows a notification window that does not take focus, hosting a given control bound to a
 * confirmable view model, and lets the caller await its closing. Show builds the window through
 * CreateWindow, tags it with a new GUID, subscribes to Closing, shows it on the application
 * dispatcher, then awaits a completion source that WindowClosing completes with the closing
 * window's tag. The view model is returned as the confirmation. The completion source can be
 * completed only once, so each instance serves a single window.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Application = System.Windows.Application;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using UserControl = System.Windows.Controls.UserControl;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using System.Threading.Tasks;
using Bravinex.Communicator.Client2.Views.Controls;
using System.Windows.Media;

namespace Bravinex.Communicator.Client2.Tools
{
    public class TaskbarNotification
    {
        private const int ControlWidth = 350;

        /// <summary>
        /// The primary screen area excluding taskbars and docked bars.
        /// </summary>
        public static Rectangle WorkingArea => Screen.PrimaryScreen.WorkingArea;

        private UserControl control;
        private ConfirmableNotification viewModel;
        private int timeoutMS;
        /// <summary>
        /// Completed by WindowClosing with the closing window's tag string; a second SetResult
        /// would throw.
        /// </summary>
        private TaskCompletionSource<string> CloseSignal = new TaskCompletionSource<string>();

        public TaskbarNotification(UserControl control, ConfirmableNotification viewModel, int timeoutMS = -1)
        {
            this.control = control;
            this.viewModel = viewModel;
            this.timeoutMS = timeoutMS;
        }


        public async Task<INotificationConfirmation> Show()
        {
            string result = null;
        

                NotificationWindow window = CreateWindow(control, viewModel, timeoutMS);
                window.Closing += WindowClosing;
                // Keeps the notification from taking focus when it appears.
                window.ShowActivated = false;
                window.Tag = Guid.NewGuid();
                // Invoke marshals Show onto the UI thread and blocks until it returns.
                Application.Current.Dispatcher.Invoke(window.Show);

            // Waits until the signal carries this window's tag.
            while (result != window.Tag.ToString())
            {
                result = await CloseSignal.Task;
            }

            // The view model itself is handed back as the INotificationConfirmation.
            return viewModel;
        }



        private void WindowClosing(object sender, EventArgs e)
        {
            string signal = (sender as Window)?.Tag.ToString();
            CloseSignal.SetResult(signal);
        }

        private static NotificationWindow CreateWindow(UserControl control, ConfirmableNotification viewModel, int timeoutMS = -1)
        {
            NotificationWindow window = new NotificationWindow(timeoutMS)
            {
                DataContext = viewModel,
                Content = control
            };

            // Gives the view model a back-reference to the window that hosts it.
            viewModel.ParentWindow = window;

            return window;
        }
    }
}
