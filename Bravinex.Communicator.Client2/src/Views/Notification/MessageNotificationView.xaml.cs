using Bravinex.Communicator.Infrastructure.Model.Controls;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bravinex.Communicator.Client2.Views.Notification
{
    public partial class MessageNotificationView : UserControl
    {
        public MessageNotificationView()
        {
            InitializeComponent();
        }

        private void Open_Click(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as ConfirmableNotification)?.Confirm();
        }
    }
}
