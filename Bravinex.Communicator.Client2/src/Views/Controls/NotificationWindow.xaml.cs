using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Bravinex.Communicator.Client2.Views.Controls
{
    /// <summary>
    /// Pop-up at the bottom right of the work area, above the pop-ups already open. With a
    /// positive timeout it closes itself when the time is up and marks its notification as
    /// confirmed by the system; a timeout of -1 keeps it until the user closes it.
    /// </summary>
    public partial class NotificationWindow : Window
    {
        private readonly DispatcherTimer timer;

        public NotificationWindow(int timeoutMS)
        {
            InitializeComponent();

            if (timeoutMS > 0)
            {
                this.timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeoutMS) };
                this.timer.Tick += Timer_Tick;
            }

            // Placed once its height is known from the content.
            this.Loaded += (s, e) =>
            {
                this.Place();
                this.timer?.Start();
            };
            this.Closed += (s, e) => this.timer?.Stop();
        }

        private void Place()
        {
            var area = SystemParameters.WorkArea;
            var bottom = Application.Current.Windows.OfType<NotificationWindow>()
                .Where(w => w != this && w.IsLoaded)
                .Select(w => w.Top)
                .DefaultIfEmpty(area.Bottom)
                .Min();

            this.Left = area.Right - this.ActualWidth;
            this.Top = bottom - this.ActualHeight;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            this.timer.Stop();
            if (this.DataContext is INotificationConfirmation notification)
            {
                notification.ConfirmedBySystem = true;
            }
            this.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
