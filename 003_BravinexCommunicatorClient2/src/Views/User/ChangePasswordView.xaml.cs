using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class ChangePasswordView : UserControl
    {
        /// <summary>
        /// The password view model is injected and used as the binding context.
        /// </summary>
        public ChangePasswordView(ChangePasswordVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
