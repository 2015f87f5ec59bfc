/*
 * Loads the control's XAML and binds it to the given AccountSettingsVM.
 */
namespace Bravinex.Communicator.Client2.Views.Settings
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Settings;

	public partial class AccountSettingsView : UserControl
	{
		public AccountSettingsView(AccountSettingsVM vm)
		{
			InitializeComponent();

			DataContext = vm;
		}
	}
}
