/*
 * A dialog window bound to a SendFileDialogVM. The main window owns it, and it opens centred on
 * screen.
 */
namespace Bravinex.Communicator.Client2.Views.Conversation {
	using System.Windows;

	using Bravinex.Communicator.Client2.ViewModel.Conversations;

	using XceedBusyWindow = Xceed.Wpf.Toolkit.BusyIndicator;

	/// <summary>
	/// Interaction logic for SendFileWindow.xaml
	/// </summary>
	public partial class SendFileWindow : Window {
		public SendFileWindow() {
			// Making the main window the owner keeps this window above it and closes it together
			// with the main window.
			this.Owner = App.Current.MainWindow;
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			this.InitializeComponent();
		}

		/// <summary>
		/// Runs the parameterless setup first, which sets the owner, placement and XAML, then binds
		/// the view model.
		/// </summary>
		public SendFileWindow(SendFileDialogVM viewModel) : this() {
			this.DataContext = viewModel;
		}

	}
}
