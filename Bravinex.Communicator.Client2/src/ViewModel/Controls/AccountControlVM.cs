/*
 * Backs the signed-in user's account panel: it shows the user, lets them choose a presence status
 * and a status text, and offers settings, logout and close commands. A chosen status is not stored
 * here but sent to AccountService. The shown status changes only when a StatusChangedEvent for
 * this user's id comes back through the event aggregator. Logout and close depend on the client
 * settings, and close asks for confirmation in the root dialog host before the application shuts
 * down.
 */
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Bravinex.Communicator.Client2.Controller;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Client2.ViewModel.Conferences;
using System.Windows;
using Bravinex.Communicator.Client2.Factories;
using System.Security.Cryptography;
using Bravinex.Communicator.Client2.Views.Controls;
using Bravinex.Communicator.Client2.ViewModel;

namespace Bravinex.Communicator.Client2.ViewModel.Controls
{
    public class AccountControlVM : BindableBase, IRegionMemberLifetime
    {
        UserService userService;
        AccountService service;
        /// <summary>
        /// Last status reported for this user through StatusChangedEvent; the CurrentStatus setter
        /// never writes it.
        /// </summary>
        StatusInfo currentStatus;
        string statusText;

        public IEnumerable<StatusInfo> AvalibleStatuses => StatusInfo.AvalibleStatuses();

        public StatusInfo CurrentStatus
        {
            get => currentStatus;
            // Setting only asks the service to change the status, so the getter keeps returning
            // the previous value until OnStatusChanged receives the update. A null choice is
            // ignored.
            set => UpdateStatus(value);
        }

        public string StatusText
        {
            get { return statusText; }
            set
            {
                // SetProperty returns false for an equal value, so the service is called only when
                // the text actually changes.
                if (SetProperty(ref statusText, value))
                    UpdateStatusText(value);
            }
        }

        public UserVM User { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand LogoutCommand { get; set; }
        public ICommand SettingsCommand { get; set; }

        /// <summary>
        /// False tells Prism to remove this view from its region when it is deactivated, rather
        /// than keep it alive.
        /// </summary>
        public bool KeepAlive => false;

        public AccountControlVM(UserService userService, AccountService service, SettingsService settings, IRegionManager regionManager, ServiceClient client, IEventAggregator aggregator)
        {
            this.service = service;
            this.userService = userService;
            User = UserFactory.Instance.Create(userService.GetMyself());
            // Going through the property sends the initial text to the service as well, unless
            // that text is null.
            StatusText = User.StatusText;
            aggregator.GetEvent<StatusChangedEvent>().Subscribe(OnStatusChanged);

            SettingsCommand = new DelegateCommand(() =>
            {
                regionManager.Regions["MainRegion"].RequestNavigate("FullSettingsView");
            });

            LogoutCommand = new DelegateCommand(async () =>
            {
                Bootstraper.Instance.Logout(true);
                regionManager.Regions["MainRegion"].RequestNavigate("ConnectionView");
                // Local logout and navigation to the connection view happen first; the client's
                // own logout then runs on a thread-pool thread, so the UI thread does not wait for
                // it.
                await Task.Run(() => client.Logout());
            }, () => settings.Client.AllowLogout);

            CloseCommand = new DelegateCommand(async () =>
            { 
                var result = await DialogHost.Show(new YesNoDialog(
                    new DialogVM(
                       (string)Application.Current.Resources["Warning"],
                       (string)Application.Current.Resources["CloseConfirmationMsg"])),
                     "RootDialog");
                if ((bool)result)
                {
                    (RightRegionController.conferenceWindow2?.DataContext as ConferenceVM2)?.Dispose();
                    Application.Current.Shutdown();
                }                
            },
            ()=> settings.Client.AllowClose);
        }

        void OnStatusChanged(UserStatus userStatus)
        {
            // Events for other users are ignored. The field is written directly, because the
            // setter would send the status back to the service.
            if (userStatus.UserId == userService.MyId)
            {
                currentStatus = StatusInfo.Statuses[userStatus.Status];
                RaisePropertyChanged(nameof(CurrentStatus));
            }
        }

        void UpdateStatus(StatusInfo info)
        {
            if (info != null)
                service.SetMyStatus(info.Value);
        }

        void UpdateStatusText(string value)
        {
            // Assigning the trimmed text goes through the setter again, which re-enters this
            // method only if trimming changed the text. Null or whitespace-only text ends up sent
            // as an empty string; for example, "  " becomes "".
            StatusText = StatusText?.Trim();
            if (!string.IsNullOrWhiteSpace(StatusText))
                service.SetMyTextStatus(value);
            else
                service.SetMyTextStatus("");
        }
    }
}
