/*
 * Hosts the main view model and, when the user closes it, hides it to the notification-area icon
 * instead; the close goes through only after ForceClose or once an end-of-session message has
 * arrived. The constructor applies the saved theme colours, sets up dispatching for the
 * virtualization manager, and hooks WndProc once the window is loaded. WndProc records the close
 * reason that the Closing handler reads. The show and hide methods keep TaskbarVisible in step and
 * raise TaskBarVisibilityChanged.
 */
using Bravinex.Communicator.Client2.ViewModel;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bravinex.Communicator.Client2
{
    public partial class MainWindow : Window, IVisibilityChanged
    {
        #region Enums

        /// <summary>
        /// WndProc sets this, and the Closing handler cancels the close only for User.
        /// </summary>
        private enum CloseReason
        {
            EndTask = 0,
            Logoff = 1,
            User = 2
        }

        #endregion Enums

        #region Fields

        /// <summary>
        /// Set by ForceClose so the Closing handler lets the window close instead of hiding it.
        /// </summary>
        private bool doNotHide;

        private BitmapImage messageIcon = new BitmapImage(new Uri("pack://application:,,,/Bravinex.Communicator.Client;component/Resources/Image/message.ico", UriKind.Absolute));
        private BitmapImage appIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/Image/icon.ico"));

        /// <summary>
        /// Icon last set by UpdateTaskbarIcon: null before the first call, true for messageIcon,
        /// false for appIcon.
        /// </summary>
        private bool? diplayingMessage;

        #endregion Fields

        #region Constructors

        public MainWindow(MasterVM vm)
        {
            this.InitializeComponent();

            // Any failure here, such as an index past the end of its list, is swallowed and the
            // default theme stays.
            try
            {
                MaterialDesignThemes.Wpf.PaletteHelper ph = new MaterialDesignThemes.Wpf.PaletteHelper();
                MaterialDesignColors.SwatchesProvider sw = new MaterialDesignColors.SwatchesProvider();

                Infrastructure.Service.SettingsService setService = new Infrastructure.Service.SettingsService(null);

                var accent = setService.Others.SelectedAccent;
                var primary = setService.Others.SelectedPrimary;

                // The saved values are positions in the lists the settings offer (OtherSettingsVM):
                // all swatches for the primary colour, the accented ones for the accent.
                ph.ReplacePrimaryColor(sw.Swatches.ToList()[primary.Value]);

                // Indexed after filtering, so an accent value of 2 picks the third accented
                // swatch.
                ph.ReplaceAccentColor(sw.Swatches.Where(s => s.IsAccented).ToList()[accent.Value]);
            }
            catch
            {
                //Could not parse theme
            }

            this.DataContext = vm;

            // Runs only when the manager is not yet initialized; the timer calls ProcessActions
            // every second at Background priority, below input and rendering.
            if (!AlphaChiTech.Virtualization.VirtualizationManager.IsInitialized)
            {
                AlphaChiTech.Virtualization.VirtualizationManager.Instance.UIThreadExcecuteAction = (a) => Dispatcher.Invoke(a);

                System.Windows.Threading.DispatcherTimer tmr = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(1), System.Windows.Threading.DispatcherPriority.Background, (s, a) =>
                                                                            {
                                                                                AlphaChiTech.Virtualization.VirtualizationManager.Instance.ProcessActions();
                                                                            }, Dispatcher);
                tmr.Start();
            }

            // The HwndSource exists only once the window has a handle, so the hook is added on
            // Loaded.
            Loaded += (x, y) =>
            {
                HwndSource mainWindowSrc = (HwndSource)HwndSource.FromDependencyObject(this);
                mainWindowSrc.AddHook(WndProc);
            };

            Closing += (x, e) =>
            {
                // After an end-of-session message the close is left to proceed.
                if (_closeReason == CloseReason.User)
                {
                    if (!doNotHide)
                    {
                        e.Cancel = true;
                        this.HideToTaskbar();
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            vm.TrayVisible = false;
                        });
                    }
                }
            };
        }

        private void MainWindow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Carries the new TaskbarVisible value.
        /// </summary>
        public event Action<bool> TaskBarVisibilityChanged;

        #endregion Events

        #region Properties

        public bool TaskbarVisible { get; private set; } = true;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Minimizes before hiding, so ActivateWindow has to restore Normal.
        /// </summary>
        public void HideToTaskbar()
        {
            this.WindowState = WindowState.Minimized;
            Hide();
            this.TaskbarVisible = false;

            this.TaskBarVisibilityChanged?.Invoke(this.TaskbarVisible);

            TaskbarIcon.ShowBalloonTip("Bravinex Communicator", (string)Application.Current.Resources["CommunicatorWorksInTheBackground"], Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
        }

        /// <summary>
        /// Changes the icon only when the requested state differs or none is set yet: false on the
        /// first call sets appIcon, a second false does nothing, and true then swaps to
        /// messageIcon.
        /// </summary>
        public void UpdateTaskbarIcon(bool displayMessage = false)
        {
            if (!(diplayingMessage == displayMessage) || !diplayingMessage.HasValue)
            {
                if (displayMessage)
                {
                    TaskbarIcon.IconSource = messageIcon;
                }
                else
                {
                    TaskbarIcon.IconSource = appIcon;
                }
                diplayingMessage = displayMessage;
            }
        }

        /// <summary>
        /// doNotHide must be set before Shutdown, or the Closing handler would cancel the close and
        /// hide to tray.
        /// </summary>
        public void ForceClose()
        {
            doNotHide = true;

            Application.Current.Shutdown();
        }

        private CloseReason _closeReason = CloseReason.User;

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0011: // WM_QUERYENDSESSION
                case 0x0016: // WM_ENDSESSION
                    // Stays Logoff until a later SC_CLOSE resets it, so any close in between
                    // proceeds.
                    _closeReason = CloseReason.Logoff;
                    break;

                case 0x0112: // WM_SYSCOMMAND
                    // Masking clears the low four bits of wParam before comparing with SC_CLOSE.
                    if ((((int)wParam) & 0xFFF0) == 0xF060) // SC_CLOSE
                        _closeReason = CloseReason.User;
                    break;

                default: break;
            }

            // Whatever the message, the hook returns zero.
            if (msg == SingleInstance.WmShowfirstinstance)
            {
                this.Show();
                WinApi.ShowToFront(hwnd);

                handled = true;
            }

            return IntPtr.Zero;
        }

        private static int LOWORD(int n)
        {
            return (n & 0xffff);
        }

        public void ActivateWindow()
        {
            this.Show();
            this.Activate();
            WindowState = WindowState.Normal;
            this.TaskbarVisible = true;

            this.TaskBarVisibilityChanged?.Invoke(this.TaskbarVisible);
        }

        /// <summary>
        /// Shows the application's main window without restoring it, so a minimized window stays
        /// minimized.
        /// </summary>
        public void ShowIconInTaskbar()
        {
            Application.Current.MainWindow.Show();
            this.TaskbarVisible = true;

            this.TaskBarVisibilityChanged?.Invoke(this.TaskbarVisible);
        }

        #endregion Methods
    }
}
