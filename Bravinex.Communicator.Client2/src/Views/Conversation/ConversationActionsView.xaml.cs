/*
 * Loads the control's XAML and binds it to the ConversationActionsVM passed in, so bindings
 * without their own source resolve against that view model.
 */
namespace Bravinex.Communicator.Client2.Views.Conversation
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Conversations;

	/// <summary>
	/// Interaction logic for ConversationActionsView.xaml
	/// </summary>
	public partial class ConversationActionsView : UserControl
	{
		public ConversationActionsView(ConversationActionsVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
