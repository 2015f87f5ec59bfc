/*
 * Loads the control's XAML and binds it to the SettingsActionVM supplied by the caller.
 */
namespace Bravinex.Communicator.Client2.Views.Settings
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Settings;

	public partial class SettingsActionView : UserControl
	{
		public SettingsActionView(SettingsActionVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
