/*
 * Loads the control's XAML and binds it to the ConversationFilterVM passed in, so bindings without
 * their own source resolve against that view model.
 */
namespace Bravinex.Communicator.Client2.Views.Conversation
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Conversations;

	/// <summary>
	/// Interaction logic for ConversationFilterView.xaml
	/// </summary>
	public partial class ConversationFilterView : UserControl
	{
		public ConversationFilterView(ConversationFilterVM vm)
		{
			this.InitializeComponent();

			this.DataContext = vm;
		}
	}
}
