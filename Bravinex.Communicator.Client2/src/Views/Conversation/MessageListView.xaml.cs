/*
 * Loads the message list XAML and shares its MsgListbox element with MessageListVM.
 */
namespace Bravinex.Communicator.Client2.Views.Conversation
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Conversations;

	/// <summary>
	/// Interaction logic for MessageListView.xaml
	/// </summary>
	public partial class MessageListView : UserControl
	{
		public MessageListView()
		{
			this.InitializeComponent();
			// InitializeComponent must run first because it creates MsgListbox. The field is
			// static, so each new view replaces the reference held by the previous one.
			MessageListVM.MsgListbox = MsgListbox;
		}
	}
}
