/*
 * Loads the control's XAML and binds it to the OtherSettingsVM supplied by the caller.
 */
namespace Bravinex.Communicator.Client2.Views.Settings
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Settings;

	public partial class OtherSettingsView : UserControl
	{
		public OtherSettingsView(OtherSettingsVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
