/*
 * Loads the recents list XAML and binds it to the RecentsVM supplied by the caller.
 */
namespace Bravinex.Communicator.Client2.Views.RecentContact
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.RecentContacts;

	public partial class RecentsListView : UserControl
	{
		public RecentsListView(RecentsVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
