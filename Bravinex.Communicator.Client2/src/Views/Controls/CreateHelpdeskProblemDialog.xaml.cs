using Bravinex.Communicator.Client2.ViewModel.Controls;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.Controls
{
    /// <summary>
    /// The helpdesk ticket form; the dialog result is true when it is to be sent.
    /// </summary>
    public partial class CreateHelpdeskProblemDialog : UserControl
    {
        public CreateHelpdeskProblemDialog(CreateHelpdeskProblemVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
