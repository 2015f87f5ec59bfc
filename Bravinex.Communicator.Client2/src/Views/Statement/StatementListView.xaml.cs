/*
 * Loads the statement list XAML and binds it to the StatementListVM passed in.
 */
namespace Bravinex.Communicator.Client2.Views.Statement
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Statements;

	public partial class StatementListView : UserControl
	{
		public StatementListView(StatementListVM viewmodel)
		{
			this.InitializeComponent();

			this.DataContext = viewmodel;
		}
	}
}
