/*
 * Wraps a welcome message, its author and the user service as a Prism confirmation, and backs the
 * dialog that shows it. Prism hands that confirmation to the view model through Notification,
 * whose setter builds the author view model and an HTML-wrapped text, then announces the bound
 * properties. AcceptCommand closes the dialog through FinishInteraction.
 */
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.WelcomeMessages
{
    public class WelcomeMessageConfirmation : Confirmation
    {
        public WelcomeMessageConfirmation(WelcomeMessage message, ExtendedUser author, UserService service)
        {
            this.Message = message;
            this.Author = author;
            this.Service = service;
            // The title is the localized "WelcomeMessageNotiffication" resource, a dash and the
            // message's own title.
            this.Title = (string)Application.Current.Resources["WelcomeMessageNotiffication"] + " - " + message.Title;
        }

        public ExtendedUser Author { get; private set; }
        public WelcomeMessage Message { get; private set; }
        public UserService Service { get; private set; }
    }
    public class WelcomeMessageConfirmationVM : BindableBase, IInteractionRequestAware
    {
        private WelcomeMessageConfirmation confirmation;
        private WelcomeMessage message;
        UserVM author;
        public WelcomeMessageConfirmationVM()
        {
            AcceptCommand = new DelegateCommand(CloseDialog);
        }

        private void CloseDialog()
        {
            FinishInteraction();
        }

        public DateTime Date
        {
            get
            {
                // Before a notification is set there is no message, so the date falls back to
                // DateTime.MinValue.
                if (message == null)
                    return DateTime.MinValue;
                else
                    return message.Date;

            }
        }

        public List<DBImage> Images
        {
            get
            {
                return message?.Images;
            }
        }

        public string Title { get { return message?.Title; } }
        public string Text { get; private set; }
        public UserVM Author { get { return author; } set { SetProperty(ref author, value); } }
        public INotification Notification
        {
            get
            {
                return confirmation;
            }

            set
            {
                // Expects a WelcomeMessageConfirmation, since the next line reads its Message.
                confirmation = value as WelcomeMessageConfirmation;
                message = confirmation.Message;
                Author = UserFactory.Instance.Create(confirmation.Author);
                // The text is wrapped in a minimal HTML page that declares UTF-8 as its charset
                // for the HTML renderer; a null message text leaves the page empty.
                Text = $@"<html>
      <head>
          <meta http-equiv='Content-Type' content='text/html;charset=UTF-8'>
      </head>" + message?.Text + "</html>";
                // Title, Date and Images are read from the message, so they must be re-announced
                // after it changes.
                OnPropertyChanged("Title");
                OnPropertyChanged("Text");
                OnPropertyChanged("Statement");
                OnPropertyChanged("Date");
                OnPropertyChanged("Images");
            }
        }

        /// <summary>
        /// Set by Prism; invoking it closes the popup.
        /// </summary>
        public Action FinishInteraction { get; set; }
        public DelegateCommand AcceptCommand { get; private set; }
    }
}
