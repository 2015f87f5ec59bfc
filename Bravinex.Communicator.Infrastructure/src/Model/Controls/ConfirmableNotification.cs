using System.Windows;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Prism.Mvvm;

namespace Bravinex.Communicator.Infrastructure.Model.Controls
{
    /// <summary>
    /// The view model of a pop-up notification (message, file, call, status). The user confirms
    /// it by acting on it or closes it; the window that shows it (ParentWindow) closes either way,
    /// and whoever waits for it reads Confirmed afterwards.
    /// </summary>
    public class ConfirmableNotification : BindableBase, INotificationConfirmation
    {
        private string title;
        private object content;
        private bool confirmed;

        public ConfirmableNotification(string title)
        {
            this.Title = title;
        }

        public string Title
        {
            get => this.title;
            set => this.SetProperty(ref this.title, value);
        }

        public object Content
        {
            get => this.content;
            set => this.SetProperty(ref this.content, value);
        }

        public bool Confirmed
        {
            get => this.confirmed;
            set => this.SetProperty(ref this.confirmed, value);
        }

        /// <summary>
        /// The pop-up should not draw the user's attention (no sound, no focus).
        /// </summary>
        public bool DoNotDisturbUser { get; set; }

        /// <summary>
        /// The pop-up was closed by the program (its time ran out), not by the user.
        /// </summary>
        public bool ConfirmedBySystem { get; set; }

        /// <summary>
        /// The window showing this notification; set when the window is made.
        /// </summary>
        public Window ParentWindow { get; set; }

        /// <summary>
        /// The user accepted the notification: it is confirmed and its window closes.
        /// </summary>
        public void Confirm()
        {
            this.Confirmed = true;
            this.ParentWindow?.Close();
        }

        /// <summary>
        /// The user dismissed the notification: its window closes unconfirmed.
        /// </summary>
        public void Close()
        {
            this.ParentWindow?.Close();
        }
    }
}
