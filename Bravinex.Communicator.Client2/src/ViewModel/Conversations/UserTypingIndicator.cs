/*
 * Message-shaped view model that shows when another user is typing and throttles reports of the
 * local user's typing. Local keystrokes go through ReportMeTyping to a TypingReporter, whose
 * callback runs the action supplied by the owner. Incoming typing events set Author and feed a
 * TypingReciever, whose callback shows or hides the indicator through IsVisible.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using System;

namespace Bravinex.Communicator.Client2.ViewModel.Conversations
{
    public class UserTypingIndicator : MessageVM
    {
        private TypingReciever typingReciever;
        private TypingReporter typingReporter;
        System.Action reportTypingCallback;

        /// <summary>
        /// Wraps an empty Message with no user service and starts hidden.
        /// </summary>
        public UserTypingIndicator(System.Action reportTypingCallback) : base(new Message(), null)
        {
            this.reportTypingCallback = reportTypingCallback;
            IsVisible = false;
            StackType = MessageStackType.OnlyMessage;
            // MaxValue makes the indicator compare later than any real message date.
            this.Date = DateTime.MaxValue;
            typingReciever = new TypingReciever(5, OnTypingRecieve);
            typingReporter = new TypingReporter(2, OnTypingReport);
        }

        public void ReportMeTyping()
        {
            typingReporter.OnType();
        }

        public void ReportUserTypingRecieved(UserVM user)
        {
            Author = user;
            typingReciever.OnReceive();
        }


        private void OnTypingReport()
        {
            reportTypingCallback?.Invoke();
        }

        private void OnTypingRecieve(bool active)
        {
            IsVisible = active;
        }

    }
}
