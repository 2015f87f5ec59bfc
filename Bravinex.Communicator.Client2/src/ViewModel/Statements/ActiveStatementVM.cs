/*
 * Shows one statement chosen by navigation. When navigated to, it reads the statement id from the
 * navigation parameters, loads the statement through StatementService and wraps it in a
 * StatementVM with both services as the bound Model. Navigating away sets Model back to null.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Service;
using Unity;
using Prism.Mvvm;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Statements
{
    public class ActiveStatementVM : BindableBase, INavigationAware
    {
        private StatementVM model;
        private UserService userService;
        private StatementService service;

        public StatementVM Model
        {
            get
            {
                return model;
            }
            set
            {
                this.SetProperty(ref model, value);
            }
        }

        public ActiveStatementVM(StatementService service, UserService userService)
        {
            this.service = service;
            this.userService = userService;
        }

        /// <summary>
        /// Returning true lets Prism reuse this instance for every request, so OnNavigatedTo simply
        /// replaces Model for the new id.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Model = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The direct cast requires an "id" parameter holding a boxed int; a missing key or
            // another type makes the cast fail here.
            int id = (int)navigationContext.Parameters["id"];

            Statement stat = service.ById(id);

            Model = new StatementVM(stat, service, userService);
        }
    }
}
