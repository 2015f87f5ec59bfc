/*
 * Shows the statement list: each navigation wraps the statement service's collection in per-item
 * view models inside a filterable list, which the search text filters. Selecting an item navigates
 * the right region to the active statement view with that item's id. The create command is enabled
 * only for Admin or Operator users; it shows a form dialog and, if confirmed, sends the entered
 * fields through the client. IsNavigationTarget and KeepAlive both return true, so one instance is
 * reused across navigations.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure;
using Bravinex.Communicator.Infrastructure.Model.Controls;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Client2.Views.Statement;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Statements
{
    public class StatementListVM : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private StatementService service;
        private UserService userService;
        private ObservableViewModelCollection<StatementVM, Statement> statements;
        /// <summary>
        /// Stays null until OnNavigatedTo runs, and Filter reads it, so SearchText is only changed
        /// after the first navigation.
        /// </summary>
        public FilterableList<StatementVM> Filterable
        {
            get;
            set;
        }

        private StatementVM selected;
        private IRegionManager regionManager;
        private string searchText;
        /// <summary>
        /// The same window instance hosts every create dialog this view model opens.
        /// </summary>
        private ResultWindow createStatementWindow = new ResultWindow();

        public InteractionRequest<StatementConfirmation> StatementConfirmationRequest { get; set; }
        public DelegateCommand ResetCommand { get; private set; }
        public DelegateCommand CreateStatementCommand { get; private set; }

        public StatementVM Selected
        {
            get
            {
                return selected;
            }
            set
            {
                SetProperty(ref selected, value);
                // Runs on every assignment, even an unchanged one, because SetProperty's result is
                // not checked here.
                OnSelected(value);
            }
        }

        public StatementListVM(IRegionManager rManager, IEventAggregator eventAggregator, StatementService service, IEventAggregator events, UserService userService, ServiceClient client)
        {
            this.service = service;
            this.userService = userService;
            this.regionManager = rManager;
            ResetCommand = new DelegateCommand(() =>
            {
                SearchText = "";
            });
            CreateStatementCommand = new DelegateCommand(async () =>
           {
               var createStatement = new CreateStatementViewModel(client, eventAggregator, userService);
               // The default end date is one month after today's midnight, so a dialog opened on
               // 15 March proposes 15 April.
               createStatement.EndDate = DateTime.Now.Date.AddMonths(1);
               var dialog = new StatementFormDialog(createStatement);
               var result = await createStatementWindow.Show(dialog);
               // Only a true dialog result sends the statement; a cancelled dialog discards the
               // form's values.
               if ((bool)result)
               {
                   client.Call(e =>
                       {
                           e.CreateStatement(
                               createStatement.Description,
                               createStatement.IsImportant,
                               createStatement.InvitedUsers.Select(u => u.UserId).ToList(),
                               createStatement.Title,
                               createStatement.EndDate,
                               createStatement.PublishDate,
                               null);
                       });
               }
           }
           , () => userService.GetMyself().Group == Common.SharedModel.CommunicatorGroup.Admin || userService.GetMyself().Group == Common.SharedModel.CommunicatorGroup.Operator);
            StatementConfirmationRequest = new InteractionRequest<StatementConfirmation>();
        }

        private void OnSelected(StatementVM vm)
        {
            try
            {
                var parameters = new NavigationParameters { { "id", vm.Id } };
                // A null selection throws on vm.Id and a missing "RightRegion" throws on lookup;
                // the empty catch swallows both, so no navigation happens.
                regionManager.Regions["RightRegion"].RequestNavigate("ActiveStatementView", parameters);
            }
            catch
            { }
        }

        public string SearchText
        {
            get { return searchText; }
            // Filter runs only when the text actually changes; the reset command's empty string
            // matches every item, because Contains with an empty string is true.
            set { if (SetProperty(ref searchText, value)) Filter(value); }
        }

        private void Filter(string value)
        {
            // An item passes if either its short text or its author's display name contains the
            // search text, ignoring case.
            Filterable.SetFilter(statement =>
                ((StatementVM)statement).TextShort.Contains(value, StringComparison.OrdinalIgnoreCase) ||
                ((StatementVM)statement).Author.DisplayName.Contains(value, StringComparison.OrdinalIgnoreCase));
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Rebuilt on every navigation, so item wrappers from earlier visits are replaced by
            // new ones over the service's current collection.
            statements = new ObservableViewModelCollection<StatementVM, Statement>(
                service.Statements,
                c => new StatementVM(c, service, userService));
            Filterable = new FilterableList<StatementVM>(statements, "ShortDate", "Created");
            // Filterable's setter raises no change notification, so this call makes bindings pick
            // up the new list.
            OnPropertyChanged(() => Filterable);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public bool KeepAlive
        {
            get { return true; }
        }
    }
}
