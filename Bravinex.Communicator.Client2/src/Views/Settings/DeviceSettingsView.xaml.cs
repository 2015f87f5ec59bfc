/*
 * Loads the device settings XAML and binds it to the DeviceSettingsVm supplied by the caller.
 */
namespace Bravinex.Communicator.Client2.Views.Settings
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Settings;

	public partial class DeviceSettingsView : UserControl
	{
		public DeviceSettingsView(DeviceSettingsVm vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
