/*
 * Listens for statement events and, when a statement is inside its date window, raises a
 * confirmation interaction carrying the statement as content. A view handling
 * StatementConfirmation shows the dialog, and the callback receives the answer.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Events;
using System;
using Prism.Events;
using Prism.Interactivity;
using Prism.Interactivity.InteractionRequest;

namespace Bravinex.Communicator.Client2.Controller
{
    public class StatementController
    {
        private IEventAggregator agregator;

        /// <summary>
        /// Public field that a view's interaction trigger can handle to show the confirmation
        /// dialog.
        /// </summary>
        public InteractionRequest<IConfirmation> StatementConfirmation;

        public StatementController(IEventAggregator agregator)
        {
            this.agregator = agregator;
            this.agregator.GetEvent<StatementRecievedEvent>().Subscribe(OnStatementRecieved);
            this.StatementConfirmation = new InteractionRequest<IConfirmation>();
        }

        /// <summary>
        /// A publish time later today, such as 18:00, still passes, because it is before tomorrow's
        /// midnight; an expiration at today's midnight passes as well.
        /// </summary>
        private void OnStatementRecieved(Statement statement)
        {
            // Shown only inside its date window. The bounds are inclusive and compared by day,
            // and a missing bound counts as open.
            if ((!statement.Expiration.HasValue || statement.Expiration >= DateTime.Now.Date)
                && (!statement.PublishDate.HasValue || statement.PublishDate < DateTime.Now.Date.AddDays(1)))
                StatementConfirmation.Raise(new Confirmation { Title = "Zrozumiano?", Content = statement }, OnStatementConfirmed);

        }

        private void OnStatementConfirmed(IConfirmation confirmation)
        {

        }
    }
}
