using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Notification
{
    public partial class StatusNotificationView : UserControl
    {
        public StatusNotificationView()
        {
            InitializeComponent();
        }
    }
}
