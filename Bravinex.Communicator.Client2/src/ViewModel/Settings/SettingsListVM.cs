/*
 * Runs the settings dialog. It builds four settings pages in a fixed order and maps the selected
 * page's type to a view in "ModalWindowRightRegion". Its save, reset and close commands are
 * registered with global composite commands. Save persists through SettingsService and returns
 * MainRegion to MainView. Reset and Close each ask for confirmation in a DialogHost first. Close
 * and Logout call the server's Logout, ignore any failure, then shut the application down or show
 * ConnectionView. SettingsVM is the shared base of the pages.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Commands;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    public class SettingsListVM : BindableBase, INavigationAware
    {
        private SettingsService service;
        private ServiceClient client;
        public ProgramInfoSettingsVM programInfo;
        private SettingsVM selectedSetting;
        private IRegionManager manager;

        public ObservableCollection<SettingsVM> Settings { get; set; }

        public SettingsVM SelectedSetting
        {
            get { return selectedSetting; }
            set
            {
                // OnSelected runs even when the value is unchanged, so assigning the same page
                // again requests its view again.
                SetProperty(ref selectedSetting, value);
                OnSelected(value);
            }
        }

        public ProgramInfoSettingsVM ProgramInfo
        {
            get { return programInfo; }
            set { SetProperty(ref programInfo, value); }
        }

        /// <summary>
        /// The type checks run in turn; a null value or an unmatched type navigates nowhere.
        /// </summary>
        private void OnSelected(SettingsVM SelectedSetting)
        {
            if (SelectedSetting is OtherSettingsVM)
            {
                manager.Regions["ModalWindowRightRegion"].RequestNavigate("OtherSettingsView");
            }

            if (SelectedSetting is DeviceSettingsVm)
            {
                manager.Regions["ModalWindowRightRegion"].RequestNavigate("DeviceSettingsView");
            }

            if (SelectedSetting is VideoSettingsVM)
            {
                manager.Regions ["ModalWindowRightRegion"].RequestNavigate("VideoSettingsView");
            }

            if (SelectedSetting is AccountSettingsVM)
            {
                manager.Regions["ModalWindowRightRegion"].RequestNavigate("AccountSettingsView");
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Each read of this property builds a new command; the composite command holds the
        /// instance read in the constructor.
        /// </summary>
        public DelegateCommand SaveSettingsCommand => new DelegateCommand(SaveSettings);

        public DelegateCommand ResetSettingsCommand => new DelegateCommand(ResetSettings);

        private void SaveSettings()
        {
            service.Save();
            manager.RequestNavigate("MainRegion", "MainView");
        }

        private async void ResetSettings()
        {
            // The dialog opens in the "SettingsDialog" host, and the cast needs it to close with a
            // bool result.
            if ((bool) await DialogHost.Show(
                    new Views.Controls.YesNoDialog(
                        new ViewModel.Controls.DialogVM((string) Application.Current.Resources["Warning"],
                            (string) Application.Current.Resources["AreYouSureToResetSettings"])), "SettingsDialog"))
            {
                service.Reset();
                // After the reset, the current page's view is requested again.
                OnSelected(SelectedSetting);
            }
        }

        public ICommand LogoutCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        public ICommand CloseSettingsCommand { get; private set; }

        public SettingsListVM(ServiceClient client, SettingsService service, IRegionManager manager, UserService userService)
        {
            CloseSettingsCommand = new DelegateCommand(CloseSettings);

            // Registration needs no fields, since the commands only run later.
            GlobalCommands.SaveSettingsCompositeCommand.RegisterCommand(SaveSettingsCommand);
            GlobalCommands.ResetSettingsCompositeCommand.RegisterCommand(ResetSettingsCommand);
            GlobalCommands.CloseSettingsCompositeCommand.RegisterCommand(CloseSettingsCommand);
            this.client = client;
            this.service = service;
            // The manager must be assigned before SelectedSetting is set below, because that
            // setter navigates.
            this.manager = manager;
            Settings = new ObservableCollection<SettingsVM>
            {
                new OtherSettingsVM(service),
                new DeviceSettingsVm(service),
                new VideoSettingsVM(service),
                new AccountSettingsVM(userService, client)
            };
            // The first page in the list, OtherSettingsVM, is selected and its view is requested
            // during construction.
            SelectedSetting = Settings.First();
            LogoutCommand = new DelegateCommand(Logout);
            CloseCommand = new DelegateCommand(Close);
            ProgramInfo = new ProgramInfoSettingsVM();
            OnPropertyChanged(@"Settings");
        }

        private void CloseSettings()
        {
            manager.RequestNavigate("MainRegion", "MainView");
        }

        private async void Close()
        {
            // Uses the "RootDialog" host rather than the settings one.
            if ((bool) await DialogHost.Show(
                    new Views.Controls.YesNoDialog(
                        new ViewModel.Controls.DialogVM((string) Application.Current.Resources["Warning"],
                            (string) Application.Current.Resources["CloseConfirmationMsg"])), "RootDialog"))
            {
                try
                {
                    // Any failure during logout is ignored so that shutdown still happens.
                    client.Call(c=>c.Logout());
                }
                catch
                {
                }
                Application.Current.Shutdown();
            }
        }

        private async void Logout()
        {
            try
            {
                client.Call(c => c.Logout());
            }
            catch
            {
            }
            // Goes to ConnectionView whether or not the server logout succeeded.
            manager.Regions["MainRegion"].RequestNavigate("ConnectionView");
        }
    }

    /// <summary>
    /// Base for the settings pages: it is never a navigation target, IsActive always reads false
    /// and ignores writes, and each page must implement OnNavigatedTo.
    /// </summary>
    public abstract class SettingsVM : BindableBase, ISelectable, INavigationAware, IActiveAware
    {
        private string settingsGroupName;
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
            }
        }

        public string SettingsGroupName
        {
            get { return settingsGroupName; }
            set
            {
                SetProperty(ref settingsGroupName, value);
            }
        }

        public bool IsActive { get { return false; } set { } }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        public abstract void OnNavigatedTo(NavigationContext navigationContext);
        public event EventHandler IsActiveChanged;
    }
}
