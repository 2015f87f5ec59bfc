/*
 * Loads the XAML of ArchivizedConversationView and binds it to the ActiveConversationVM passed to
 * its only constructor, the same view model type ActiveConversationView takes.
 */
namespace Bravinex.Communicator.Client2.Views.Conversation
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Conversations;

	/// <summary>
	/// Interaction logic for ArchivizedConversationView.xaml
	/// </summary>
	public partial class ArchivizedConversationView : UserControl
	{
		public ArchivizedConversationView(ActiveConversationVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
