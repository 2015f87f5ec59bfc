/*
 * A statement form control that either inherits its DataContext or, through the second
 * constructor, binds a CreateStatementViewModel before loading its XAML.
 */
namespace Bravinex.Communicator.Client2.Views.Statement
{
	using System.Windows.Controls;

	using Bravinex.Communicator.Client2.ViewModel.Statements;

	public partial class StatementFormDialog : UserControl
	{

		public StatementFormDialog()
		{
			this.InitializeComponent();
		}
		public StatementFormDialog(CreateStatementViewModel vm)
		{
			this.DataContext = vm;
			this.InitializeComponent();
		}
	}
}
