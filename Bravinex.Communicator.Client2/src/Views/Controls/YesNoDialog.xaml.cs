using Bravinex.Communicator.Client2.ViewModel.Controls;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Controls
{
    /// <summary>
    /// A question with yes and no; the dialog result is the bool chosen.
    /// </summary>
    public partial class YesNoDialog : UserControl
    {
        public YesNoDialog(DialogVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
