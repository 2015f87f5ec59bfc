/*
 * Loads the control's XAML and binds it to the ActiveConversationVM supplied by the caller.
 */
namespace Bravinex.Communicator.Client2.Views.Conversation
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Conversations;

	/// <summary>
	/// Interaction logic for ActiveConversationView.xaml
	/// </summary>
	public partial class ActiveConversationView : UserControl
	{
		public ActiveConversationView(ActiveConversationVM vm)
		{
			this.InitializeComponent();

			// Bindings without their own source resolve against this view model.
			this.DataContext = vm;
		}
	}
}
