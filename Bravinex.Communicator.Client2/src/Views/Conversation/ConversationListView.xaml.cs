/*
 * Loads the conversation list XAML and binds it to the ConversationListVM passed in, so bindings
 * without their own source resolve against that view model.
 */
namespace Bravinex.Communicator.Client2.Views.Conversation
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel;
	using Bravinex.Communicator.Client2.ViewModel.Conversations;

	/// <summary>
	/// Interaction logic for ConversationListView.xaml
	/// </summary>
	public partial class ConversationListView : UserControl
	{
		public ConversationListView(ConversationListVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
