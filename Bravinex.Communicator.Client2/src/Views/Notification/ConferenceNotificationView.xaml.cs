using Bravinex.Communicator.Infrastructure.Model.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Notification
{
    public partial class ConferenceNotificationView : UserControl
    {
        public ConferenceNotificationView()
        {
            InitializeComponent();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ConfirmableNotification)?.Confirm();
        }

        private void Decline_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ConfirmableNotification)?.Close();
        }
    }
}
