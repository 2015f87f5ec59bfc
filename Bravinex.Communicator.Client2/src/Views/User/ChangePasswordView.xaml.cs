/*
 * Form for changing the password. The view model is both the DataContext and a field, since each
 * PasswordBox handler writes its text into it on every change, so the view model always holds the
 * latest typed values.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Windows;
using System.Windows.Controls;

namespace Bravinex.Communicator.Client2.Views.User
{
    public partial class ChangePasswordView : UserControl
    {
        /// <summary>
        /// Kept alongside DataContext so the handlers reach the view model without a cast.
        /// </summary>
        private readonly ChangePasswordVM vm;

        public ChangePasswordView(ChangePasswordVM vm)
        {
            InitializeComponent();
            this.vm = vm;
            this.DataContext = vm;
        }

        // PasswordBox.Password cannot be bound, so each box copies its text into the view model.
        private void CurrentPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.vm.CurrentPassword = this.CurrentPasswordBox.Password;
        }

        private void NewPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.vm.NewPassword = this.NewPasswordBox.Password;
        }

        private void NewPasswordRepeatBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.vm.NewPasswordRepeat = this.NewPasswordRepeatBox.Password;
        }
    }
}
