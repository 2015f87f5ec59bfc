/*
 * Loads the video settings XAML and binds it to the VideoSettingsVM supplied by the caller.
 */
namespace Bravinex.Communicator.Client2.Views.Settings
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Settings;

	public partial class VideoSettingsView : UserControl
	{
		public VideoSettingsView(VideoSettingsVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
