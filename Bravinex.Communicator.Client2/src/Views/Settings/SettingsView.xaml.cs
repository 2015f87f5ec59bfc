/*
 * Loads the settings XAML and binds it to the given SettingsListVM.
 */
namespace Bravinex.Communicator.Client2.Views.Settings
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Settings;

	public partial class SettingsView : UserControl
	{
		public SettingsView(SettingsListVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
