namespace Bravinex.Communicator.Client2.Views.Conference
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Conferences;

	public partial class ConferenceDialog : UserControl
	{
		/// <summary>
		/// The invitation's view model comes from the caller (MasterVM) and is the binding context.
		/// </summary>
		public ConferenceDialog(ConferenceDialogVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
