/*
 * Edits connection settings by exposing the fields of a ConnectionSettings object to the view.
 * Most setters write straight into that object and raise a change notification, so the object
 * itself holds the edited values. Server discovery runs through the object's SearchServer, and the
 * view model then reassigns the found addresses and chosen address through its own properties so
 * bindings refresh. If no service address is set when the view model is built, discovery runs once
 * straight away.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Bravinex.Communicator.Client2.Views.Controls;
using Bravinex.Communicator.Infrastructure.Model.Settings;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    public class ConnectionSettingsVm : SettingsVM
    {
        private ConnectionSettings _settings;
        /// <summary>
        /// Kept only in this view model, unlike the other options, which are stored in the settings
        /// object.
        /// </summary>
        private bool _autoRetry;

        public bool AutoRetry
        {
            get
            {
                return _autoRetry;
            }
            set
            {
                SetProperty(ref _autoRetry, value);
            }
        }

        public bool CanSaveCredentials
        {
            get
            {
                return _settings.CanSaveCredentials;
            }

            set
            {
                _settings.CanSaveCredentials = value;
                OnPropertyChanged(nameof(CanSaveCredentials));
            }
        }

        public bool SaveCredentials
        {
            get
            {
                return _settings.SaveCredentials;
            }
            set
            {
                _settings.SaveCredentials = value;                
                OnPropertyChanged(nameof(SaveCredentials));
            }
        }

        public X509Certificate2 ClientCertificate
        {
            get
            {
                return _settings.ClientCertificate;
            }
            set
            {
                _settings.ClientCertificate = value;
            }
        }

        public string Username
        {
            get
            {
                return _settings.UserName;
            }
            set
            {
                _settings.UserName = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        public string Password
        {
            get
            {
                return _settings.EncPassword;
            }
            // An empty string is ignored and the stored password kept, while any other value, null
            // included, replaces it. The notification is raised either way.
            set
            {
                if (value != "")
                    _settings.EncPassword = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string ServiceAddress
        {
            get
            {
                return _settings.ServiceAddress;
            }
            set
            {
                _settings.ServiceAddress = value;
                OnPropertyChanged(nameof(ServiceAddress));
            }
        }
        public bool ManualAuthentication
        {
            get
            {
                return _settings.ManualAuthentication;
            }
            set
            {
                _settings.ManualAuthentication = value;
                OnPropertyChanged(nameof(ManualAuthentication));
            }
        }
  
        private ICommand searchServerCommand;
        public ICommand SearchServerCommand
        {
            get
            {
                // A new RelayCommand is returned on each read. While a search runs,
                // searchInProgress makes CanExecute false, and InvalidateRequerySuggested asks WPF
                // to re-query it, so the button disables at the start and re-enables at the end.
                // The search itself runs on a thread-pool thread.
                searchServerCommand = new RelayCommand(
                    async () =>
                    {
                        searchInProgress = true;
                        CommandManager.InvalidateRequerySuggested();
                        await Task.Run(() => SearchServerCommandExecute());
                        searchInProgress = false;
                        CommandManager.InvalidateRequerySuggested();
                    },
                    () => !searchInProgress
                );

                return searchServerCommand;
            }
        }

        public List<string> FoundAdresses
        {
            get
            {
                return _settings.FoundAdresses;
            }
            set
            {
                _settings.FoundAdresses = value;
                OnPropertyChanged(nameof(FoundAdresses));
            }
        }

        private bool searchInProgress = false;

        /// <summary>
        /// SearchServer updates the settings object. Reassigning through the properties is what
        /// raises the notifications for the found list and the chosen address. When called from the
        /// command, this runs off the UI thread.
        /// </summary>
        private void SearchServerCommandExecute()
        {
            _settings.SearchServer();
            FoundAdresses = _settings.FoundAdresses;
            ServiceAddress = _settings.ServiceAddress;
        }

        public ConnectionTestedStatus TestedStatus
        {
            get
            {
                return _settings.ConnectionStatus;
            }
            set
            {
                _settings.ConnectionStatus = value;
                OnPropertyChanged(nameof(TestedStatus));
            }
        }



        public RelayCommand<object> TestSettingsCommand { get; private set; }


        public RelayCommand<object> SettingsLoadedCommand { get; private set; }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so the stored
        /// password is copied into the box when the view passes one in. Any other parameter is
        /// ignored.
        /// </summary>
        public void SettingsLoaded(object parameter)
        {
            if (parameter is PasswordBox passwordBox)
            {
                passwordBox.Password = Password;
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {

        }

        public ConnectionSettingsVm(ConnectionSettings s)
        {
            // The group name here is a fixed literal, not a resource lookup as in the other
            // settings pages.
            SettingsGroupName = "Połączenie";
            _settings = s;
            SettingsLoadedCommand =
               new RelayCommand<object>(SettingsLoaded);
            // Discovery runs synchronously here, before the constructor returns, and only when the
            // address is null or empty.
            if (string.IsNullOrEmpty(_settings.ServiceAddress))
                SearchServerCommandExecute();

            OnPropertyChanged(nameof(Username));
            OnPropertyChanged(nameof(Password));
            OnPropertyChanged(nameof(ServiceAddress));
            OnPropertyChanged(nameof(FoundAdresses));
        }
    }
}
