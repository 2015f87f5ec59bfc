/*
 * Defines a Prism Confirmation that carries a statement, a user service and its author, plus the
 * view model an interaction-request window uses to show it. When Prism assigns Notification, the
 * view model wraps the statement in a StatementVM and builds the author's UserVM. It also ties
 * whether Accept can run to the statement's property changes. Accept marks the confirmation
 * confirmed and closes the interaction through FinishInteraction.
 */
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Client2.Views.Statement;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.ComponentModel;

namespace Bravinex.Communicator.Client2.ViewModel.Statements
{
    public class StatementConfirmation : Confirmation
    {
        public Statement statement;
        public UserService userService;
        public ExtendedUser author;

        public StatementConfirmation(Statement statement, UserService userService, ExtendedUser author)
        {
            this.statement = statement;
            this.userService = userService;
            this.author = author;
        }
    }

    public class StatementConfirmationVM : BindableBase, IInteractionRequestAware
    {
        private StatementConfirmation statementConfirmation;

        public StatementConfirmationVM()
        {
            AcceptCommand = new DelegateCommand(Accept, CanAccept);
        }

        /// <summary>
        /// With no statement, or one that is not important, Accept is allowed. An important
        /// statement needs UserAccepted first. For example, IsImportant true and UserAccepted false
        /// gives false, so the command is disabled.
        /// </summary>
        private bool CanAccept()
        {
            return Statement == null || (Statement.IsImportant && Statement.UserAccepted) || !Statement.IsImportant;
        }

        private void Accept()
        {
            // Notification has to be assigned before this runs, since statementConfirmation comes
            // only from that setter.
            statementConfirmation.Confirmed = true;
            FinishInteraction();
        }

        public StatementVM Statement { get; set; }
        public UserVM Author { get; set; }
        public Action FinishInteraction { get; set; }
        public DelegateCommand AcceptCommand { get; set; }

        public INotification Notification
        {
            get
            {
                return statementConfirmation;
            }
            set
            {
                // The value has to be a StatementConfirmation, because the next line reads its
                // statement field.
                statementConfirmation = value as StatementConfirmation;
                // StatementVM is built without services, so its Author and AcceptCommand stay
                // null; Author is set separately below.
                Statement = new StatementVM(statementConfirmation.statement);
                // StatementVM derives from BindableBase, so the cast succeeds. Any change on it,
                // such as UserAccepted, re-evaluates CanAccept.
                var statementNotifier = Statement as INotifyPropertyChanged;
                if (statementNotifier != null)
                    statementNotifier.PropertyChanged += (s, e) => AcceptCommand.RaiseCanExecuteChanged();
                Author = Factories.UserFactory.Instance.Create(statementConfirmation.author);
                OnPropertyChanged("Notification");
                OnPropertyChanged("Statement");
                OnPropertyChanged("Author");
                AcceptCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
