using System.Windows;
using System.Windows.Controls;
using Bravinex.Communicator.Client2.ViewModel;

namespace Bravinex.Communicator.Client2.Views
{
    public partial class ConnectionView : UserControl
    {
        public ConnectionView(LoginVM view)
        {
            InitializeComponent();

            DataContext = view;

            this.Loaded += ConnectionView_Loaded;
        }

        /// <summary>
        /// Login starts as soon as the view loads. Because this is async void, a LoginAsync
        /// exception surfaces on the dispatcher.
        /// </summary>
        private async void ConnectionView_Loaded(object sender, RoutedEventArgs e)
        {
            await (this.DataContext as LoginVM).LoginAsync();
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so what the user types is copied to the view
        /// model. Until then the view model keeps the saved password.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (this.DataContext as LoginVM).Password = this.PasswordInput.Password;
        }
    }
}
