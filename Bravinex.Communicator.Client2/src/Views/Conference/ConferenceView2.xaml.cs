namespace Bravinex.Communicator.Client2.Views.Conference
{
	using System.Windows.Controls;

	public partial class ConferenceView2 : UserControl
	{
		/// <summary>
		/// The conference content of ConferenceWindow2; it binds to the ConferenceVM2 it inherits
		/// as DataContext from the window.
		/// </summary>
		public ConferenceView2()
		{
			this.InitializeComponent();
		}
	}
}
