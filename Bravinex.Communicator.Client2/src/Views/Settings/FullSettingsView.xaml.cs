namespace Bravinex.Communicator.Client2.Views.Settings
{
	using System.Windows.Controls;

	/// <summary>
	/// The settings screen AccountControlVM navigates MainRegion to. It only holds the modal
	/// regions; the views in them bring their own view models.
	/// </summary>
	public partial class FullSettingsView : UserControl
	{
		public FullSettingsView()
		{
			this.InitializeComponent();
		}
	}
}
