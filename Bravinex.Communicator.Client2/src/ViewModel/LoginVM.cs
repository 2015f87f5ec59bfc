/*
 * Drives the login screen. It loads the saved user name and password from the connection settings,
 * lets the user edit the server address, and connects through ServiceClient either with typed
 * credentials (manual mode) or with Windows authentication. Connect tries the chosen endpoint, and
 * when a Windows login fails it asks the server for alternative authentication servers, gets a
 * token from one and retries with it. LoginAsync reads a logout reason from the command line and
 * repeats Connect every 30 seconds until it succeeds or is cancelled. The isReconnecting and
 * cancelReconnect flags are shared by these methods and decide which commands are enabled.
 */
using Bravinex.Communicator.Client2.ViewModel.Settings;
using Bravinex.Communicator.Client2.Views.Controls;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.SharedModel.Security.Credentials;
using static Bravinex.Communicator.Infrastructure.Events.UserEvents;
using Bravinex.Communicator.Infrastructure.Model.Settings;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel
{
    public class LoginVM : BindableBase, INavigationAware
    {
        ServiceClient client;
        /// <summary>
        /// This is the Connection section of settingsService; the properties below read and write
        /// it directly, so their changes are what settingsService.Save persists.
        /// </summary>
        ConnectionSettings settings;
        IEventAggregator agregator;
        DefaulErrorInfo error;
        SettingsService settingsService;

        public LoginVM(IEventAggregator agregator, ServiceClient client,
            SettingsService settingsService)
        {
            this.client = client;
            this.settings = settingsService.Connection;
            this.settingsService = settingsService;

            this.agregator = agregator;

            UserPictPath = ImageTools.GetUserTilePath(Environment.UserName);

            UserName = settings.UserName;
            // Starts from the stored EncPassword value; OnNavigatedTo loads settings.Password
            // instead, and a successful Connect writes Password back into EncPassword.
            Password = settings.EncPassword;

            ProgramInfo = new ProgramInfoSettingsVM();

            EditServerAddressCommand = new DelegateCommand(EditServerAddress);
            CancelReconnectCommand = new DelegateCommand(CancelReconnect,
                CanCancelReconnect);

            // Runs only while CanConnect allows it, that is, when no reconnect loop is active or
            // the loop was cancelled. It shows a Connecting message and starts Connect, which
            // reports its outcome through Error.
            ConnectCommand = new DelegateCommand(() =>
            {
                try
                {
                    Error = new DefaulErrorInfo(InfoType.Info, ((string)Application.Current.Resources["Connecting"]) + "...");
                    Connect();
                }
                catch
                {

                }
            }, () => CanConnect());
        }

        public ProgramInfoSettingsVM ProgramInfo { get; set; }
        public DelegateCommand EditServerAddressCommand { get; set; }
        public DelegateCommand CancelReconnectCommand { get; set; }
        public DelegateCommand ConnectCommand { get; set; }

        public DefaulErrorInfo Error
        {
            get
            {
                return error;
            }
            set
            {
                SetProperty(ref error, value);
            }
        }

        /// <summary>
        /// True only while the LoginAsync loop is running, the client settings allow logout, and
        /// cancellation has not been requested yet.
        /// </summary>
        private bool CanCancelReconnect()
        {
            return isReconnecting && settingsService.Client.AllowLogout &&
                !cancelReconnect;
        }

        private void CancelReconnect()
        {
            // The LoginAsync loop checks this flag only between attempts, so the attempt in
            // progress and its 30-second wait still finish. Setting it also makes CanConnect true,
            // which is why both commands are refreshed.
            cancelReconnect = true;

            CancelReconnectCommand.RaiseCanExecuteChanged();
            ConnectCommand.RaiseCanExecuteChanged();

            Error = new DefaulErrorInfo(InfoType.Info,
                (string)Application.Current.Resources["CancelledAutoLogin"]);
        }

        /// <summary>
        /// Shows the address dialog in the "RootDialog" host, filled with the current Address. Only
        /// a TextBox result replaces Address; any other result, such as a cancelled dialog, leaves
        /// it unchanged.
        /// </summary>
        private async void EditServerAddress()
        {
            var res = await MaterialDesignThemes.Wpf.DialogHost.Show(new ServerAddressEditDialog()
            {
                Addr = { Text = this.Address },
            }, "RootDialog");

            var textBox = res as System.Windows.Controls.TextBox;
            if (textBox != null)
                Address = textBox.Text;
        }

        #region Fields
        bool isBusy;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                SetProperty(ref isBusy, value);
            }
        }

        public string PasswordHint
        {
            get
            {
                // Shows a fixed hint whenever a stored encrypted password exists. The Password
                // setter raises this property's change so that the binding reads it again.
                if (settings.EncPassword != "")
                    return "Poprzednie hasło";

                return "";
            }
        }

        public string DomainUser
        {
            get
            {
                return Environment.UserDomainName + "\\" + Environment.UserName;
            }
        }

        public bool IsDomain
        {
            get
            {
                return !IsManual;
            }
        }


        public bool IsManual
        {
            get
            {
                return settings.ManualAuthentication;
            }
            set
            {
                // Writes straight into the settings without an equality check, so both IsManual
                // and its inverse IsDomain are announced on every set.
                settings.ManualAuthentication = value;

                OnPropertyChanged("IsManual");
                OnPropertyChanged("IsDomain");
            }
        }

        public bool SaveCredentials
        {
            get
            {
                return settings.SaveCredentials;
            }
            set
            {
                settings.SaveCredentials = value;
                OnPropertyChanged("SaveCredentials");
            }
        }

        public bool CanSaveCredentials
        {
            get
            {
                return settings.CanSaveCredentials;
            }
            set
            {
                settings.CanSaveCredentials = value;
                OnPropertyChanged("CanSaveCredentials");
            }
        }

        public string Address
        {
            get
            {
                return settings.ServiceAddress;
            }
            set
            {
                settings.ServiceAddress = value;
                OnPropertyChanged("Address");
            }
        }

        string userName;
        [Required]
        [Display(Name = "Użytkownik")]
        public string UserName
        {
            get { return userName; }
            set
            {
                SetProperty(ref userName, value);
            }
        }

        string password;
        [Required]
        [Display(Name = "Hasło")]
        public string Password
        {
            get { return password; }
            set
            {
                SetProperty(ref password, value);
                OnPropertyChanged("PasswordHint");
            }
        }

        bool cancelReconnect;
        bool isReconnecting;

        private bool CanConnect()
        {
            // Manual connecting is blocked only while the automatic reconnect loop runs and has
            // not been cancelled.
            return !isReconnecting || cancelReconnect;
        }

        /// <summary>
        /// Returns true on success and false when ConnectAsync reports failure without throwing, or
        /// when the server endpoint is not found. Every other failure sets Error and is rethrown,
        /// which ends the LoginAsync loop.
        /// </summary>
        private async Task<bool> Connect()
        {
            IsBusy = true;
            bool success = false;

            try
            {
                // Manual mode uses FullServiceAddress and domain mode uses
                // FullServiceAddressWinAuth. Callbacks from the server are routed through the
                // event aggregator.
                var connectionParams = new ConnectionParameters(IsManual ? settings.FullServiceAddress : settings.FullServiceAddressWinAuth,
                   new RoutedUserCallback(agregator), settings.ClientCertificate);

                var credentials = new UserNamePasswdCredentials(UserName, password);
                client.SetConnectionParameters(connectionParams, credentials, IsManual);

                try
                {
                    LogTools.Logger.LogMessage("Loggin to server");
                    success = await client.ConnectAsync();
                }
                catch (Exception fe) when (fe.InnerException is System.ServiceModel.FaultException fault &&
                    (fault.Code.Name == "AccountNotActive" || fault.Code.Name == "Limit"))
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // step becomes 1 only when the probe below fails with a fault coded
                    // AlternativeServers. Any other exception from the probe propagates out of
                    // this catch to the outer handlers.
                    int step = 0;
                    System.ServiceModel.FaultException alternativeFault = null;

                    try
                    {
                        LogTools.Logger.LogMessage("Loggin failed");

                        //nie udało się autentykować, szukamy alternatywnego serwera
                        if (!success && !IsManual)
                        {
                            LogTools.Logger.LogMessage("Asking server for alternative authentication servers address");

                            var connectionParams1 = new ConnectionParameters(settings.FullServiceAddress,
                               new RoutedUserCallback(agregator), settings.ClientCertificate);
                            client.SetConnectionParameters(connectionParams1, new UserNamePasswdCredentials("[GimmeAlternativeAuthenticatorsAddress]", ""), true);

                            success = await client.ConnectAsync();
                        }
                    }
                    catch (Exception ex1) when ((alternativeFault = ex1.InnerException as System.ServiceModel.FaultException) != null &&
                        alternativeFault.Code.Name == "AlternativeServers")
                    {
                        step = 1;
                    }

                    switch (step)
                    {
                        case 1:
                            string addrs = alternativeFault.Message;

                            if (!String.IsNullOrWhiteSpace(addrs))
                            {
                                try
                                {
                                    LogTools.Logger.LogMessage("Authentication with alternative server address: " + (addrs ?? "--brak adresu--") + " - " +
                                    (DomainUser ?? "-brak użytkownika-"));

                                    AuthenticationResult result;

                                    // If TryGetToken fails, success stays false and the original
                                    // exception is rethrown below. On success the login is retried
                                    // with DomainUser and a password built from a prefix plus the
                                    // token's encrypted user name.
                                    RemoteAuthenticator remote = new RemoteAuthenticator(addrs, DomainUser);
                                    if (remote.TryGetToken(out result))
                                    {
                                        var connectionParams2 = new ConnectionParameters(settings.FullServiceAddress,
                                            new RoutedUserCallback(agregator), settings.ClientCertificate);

                                        client.SetConnectionParameters(connectionParams2,
                                            new UserNamePasswdCredentials(DomainUser, "RemoteAuth_" + result.EncryptedUsernameWithDomain),
                                            true);

                                        success = await client.ConnectAsync();

                                        LogTools.Logger.LogMessage(String.Format("Authentication with alternative server address - success:{0}", success));
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    LogTools.Logger.LogMessage(ex1.ToString());
                                    if (ex1.InnerException != null)
                                        LogTools.Logger.LogMessage(ex1.InnerException.ToString());

                                    // Any failure with the alternative server is logged with its
                                    // inner exception and replaced by one localized error message.
                                    throw new Exception((string)Application.Current.Resources["ColudNotAuthenticateWithRemoteServer"]);
                                }
                            }
                            else
                            {
                                LogTools.Logger.LogMessage("Brak dostępnych alternatywnych serwerów autentykacji, serwer zwrócił pustą wartość");
                            }
                            break;
                    }

                    // The bare throw rethrows the first connection exception, not anything raised
                    // during the alternative attempts.
                    if (!success) throw;
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                // Clearing Error first makes sure a change is announced even if the new value
                // compares equal to the previous one.
                Error = null;
                Error = new DefaulErrorInfo(InfoType.Error, (string)Application.Current.Resources["ServerNotFound"]);
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException snex)
            {
                Error = null;
                Error = new DefaulErrorInfo(InfoType.Error, (string)Application.Current.Resources["ServerRejectedWindowsCredentials"]);
                // This is rethrown after showing the message, so in LoginAsync it stops the
                // reconnect loop.
                throw snex;
            }
            catch (Exception ex)
            {
                string message;

                // Prefers the inner exception's message, because the server faults handled above
                // arrive wrapped as inner exceptions.
                message = ex.InnerException?.Message ?? ex.Message;

                Error = null;

                Error = new DefaulErrorInfo(InfoType.Error, message);

                LogTools.Logger.LogMessage(String.Format("Login exception: {0}", ex));
                if (ex.InnerException != null)
                    LogTools.Logger.LogMessage(String.Format("Login exception inner: {0}", ex.InnerException));

                throw ex;
            }
            finally
            {
                // Runs on success, on failure and on exceptions alike, so the busy indicator
                // clears and any address or mode change is saved.
                IsBusy = false;
                settingsService.Save();
            }

            if (success)
            {
                // The credentials are stored in the settings only after a successful login, then
                // LoggedInEvent announces it to the rest of the client.
                Error = new DefaulErrorInfo(InfoType.Info, (string)Application.Current.Resources["Connected"]);

                settings.UserName = UserName;
                settings.EncPassword = Password;

                agregator.GetEvent<LoggedInEvent>().Publish(true);

                return true;
            }

            return false;
        }

        string userPictPath;
        public string UserPictPath
        {
            get
            {
                return userPictPath;
            }
            set
            {
                SetProperty(ref userPictPath, value);
            }
        }

        /// <summary>
        /// Czy nazwa uzytkownika hasło są lokalne ?
        /// </summary>
        public bool IsLocalUser()
        {
            return false;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Error = new DefaulErrorInfo(InfoType.Info, (string)Application.Current.Resources["DisconnectedFromBravinexCommunicator"]);

            UserName = settings.UserName;
            Password = settings.Password;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }
        #endregion

        /// <summary>
        /// args[1], if present, is parsed as the numeric LogoutReason, and int.Parse throws if it
        /// is not a number. args[2] equal to "nologin" skips automatic login. The reason message is
        /// shown only when a third argument exists; for example "app 1 nologin" shows the message
        /// for reason 1 and does not connect. The method always returns true.
        /// </summary>
        public async Task<bool> LoginAsync()
        {
            string[] args = Environment.GetCommandLineArgs();
            ServiceClient.LogoutReason reason = ServiceClient.LogoutReason.LogoutAction;

            bool noLogin = false;
            if (args != null)
            {
                if (args.Length > 1)
                {
                    reason = (ServiceClient.LogoutReason)Int32.Parse(args[1]);
                }
                noLogin = (args.Length > 2) && (args[2] == "nologin");
            }

            if (args != null && args.Length > 2)
                switch (reason)
                {
                    case ServiceClient.LogoutReason.LogoutAction:
                        Error = new DefaulErrorInfo(InfoType.Info, (string)Application.Current.Resources["LogoutOccured"]);
                        break;

                    case ServiceClient.LogoutReason.ServerRestart:
                        Error = new DefaulErrorInfo(InfoType.Info, (string)Application.Current.Resources["ServerRestartedRelogin"]);
                        break;

                    case ServiceClient.LogoutReason.OtherUserLogedIn:
                        Error = new DefaulErrorInfo(InfoType.Info, (string)Application.Current.Resources["LoggedOfBecauseAnotherUser"]);
                        break;
                }

            bool succes = false;

            if (!noLogin)
            {
                isReconnecting = true;

                CancelReconnectCommand.RaiseCanExecuteChanged();
                ConnectCommand.RaiseCanExecuteChanged();

                // Each attempt reloads the saved credentials and runs Connect on the thread pool.
                // The 30-second wait follows every completed attempt, a successful one included,
                // before the loop condition is checked again.
                while (!succes && !cancelReconnect)
                {
                    Error = new DefaulErrorInfo(InfoType.Info, (string)Application.Current.Resources["Connecting"]);

                    UserName = settings.UserName;
                    Password = settings.EncPassword;
                    try
                    {
                        succes = await Task.Run(() => Connect());
                    }
                    catch (Exception ex)
                    {
                        LogTools.Logger.LogMessage(String.Format("Reconnect cancelled: {0}", ex));
                        // Any exception from Connect ends automatic reconnecting for good. For
                        // domain users the main window is hidden to the taskbar.
                        cancelReconnect = true;
                        isReconnecting = false;

                        CancelReconnectCommand.RaiseCanExecuteChanged();
                        ConnectCommand.RaiseCanExecuteChanged();

                        if (IsDomain)
                            (Application.Current.MainWindow as MainWindow).HideToTaskbar();

                        // Goes back to the loop condition, which is now false because
                        // cancelReconnect is set.
                        continue;
                    }

                    await Task.Delay(30000);
                }

                isReconnecting = false;
            }

            return true;
        }
    }
}
