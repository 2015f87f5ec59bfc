/*
 * Shows incoming appointments in a window owned by the application's main window and centred on
 * screen. The view-model constructor chains to the parameterless one, so owner and placement are
 * set before the XAML loads and DataContext is set afterwards.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Calendars
{
    public partial class IncomingAppointmentsWindow : Window
    {
        public IncomingAppointmentsWindow()
        {
            Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }

        public IncomingAppointmentsWindow(IncomingAppointmentsViewModel viewModel) :
            this()
        {
            DataContext = viewModel;
        }
    }
}
