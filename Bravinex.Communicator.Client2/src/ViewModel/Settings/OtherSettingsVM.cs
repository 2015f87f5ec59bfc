/*
 * Presents general preferences as bindable properties over the OtherSettings object taken from
 * SettingsService: theme swatches, notification sounds, the download folder, conversation
 * grouping, idle time, contact view and language. Most properties hold no state of their own.
 * Getters read the shared settings object, and setters write to it and then raise a notification,
 * so each edit lands in that object at once. The constructor must run first, because every
 * wrapping property dereferences _settings. The commands are rebuilt on each get and delegate to
 * private methods that either open a folder picker or pass a path to the settings object's
 * PlaySound.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bravinex.Communicator.Infrastructure.Model.Settings;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using MaterialDesignColors;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Bravinex.Communicator.Client2.Views.Controls;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    /// <summary>
    /// General preferences. Setters write straight into the shared OtherSettings object.
    /// </summary>
    public class OtherSettingsVM : SettingsVM
    {
        /// <summary>
        /// Assigned once in the constructor from SettingsService.Others. Every property except
        /// Primaries, Accents, Error and AvalibleSounds reads through it.
        /// </summary>
        private OtherSettings _settings;

  

        /// <summary>
        /// Filled once in the constructor with the full swatch list. SelectedPrimary stores a
        /// nullable int, not a Swatch, so the view maps between the two.
        /// </summary>
        public ObservableCollection<Swatch> Primaries { get; set; }

        public ObservableCollection<Swatch> Accents { get; set; }

        private DefaulErrorInfo error;
        /// <summary>
        /// SetProperty raises a notification only when the reference changes. The constructor
        /// always sets an Info message, so the page opens with it shown.
        /// </summary>
        public DefaulErrorInfo Error
        {
            get { return error; }
            set
            {
                SetProperty(ref error, value);
            }
        }
        /// <summary>
        /// Unlike the SetProperty-based properties, this setter raises a notification even when the
        /// assigned value equals the stored one.
        /// </summary>
        public int? SelectedPrimary
        {
            get => _settings.SelectedPrimary;
            set
            {
                _settings.SelectedPrimary = value;
                OnPropertyChanged(nameof(SelectedPrimary));
            }
        }

        public int? SelectedAccent
        {
            get => _settings.SelectedAccent;
            set
            {
                _settings.SelectedAccent = value;
                OnPropertyChanged(nameof(SelectedAccent));
            }
        }

        private List<string> _avalibleSounds;
        /// <summary>
        /// Holds the list read once in the constructor. Sounds added later appear only if this
        /// setter is called again.
        /// </summary>
        public List<string> AvalibleSounds
        {
            get => _avalibleSounds;
            set
            {
                SetProperty(ref _avalibleSounds, value);
            }
        }

        public bool MessageSoundEnabled
        {
            get { return _settings.MessageSoundEnabled; }
            set
            {
                _settings.MessageSoundEnabled = value;
                OnPropertyChanged(nameof(MessageSoundEnabled));
            }
        }
        public bool CallSoundEnabled
        {
            get { return _settings.CallSoundEnabled; }
            set
            {
                _settings.CallSoundEnabled = value;
                OnPropertyChanged(nameof(CallSoundEnabled));
            }
        }
        /// <summary>
        /// Wraps the settings members named AppointmetSound..., so renaming either side needs both
        /// updated. It notifies through RaisePropertyChanged, while most neighbours use
        /// OnPropertyChanged.
        /// </summary>
        public bool AppointmentSoundEnabled
        {
            get { return _settings.AppointmetSoundEnabled; }
            set
            {
                _settings.AppointmetSoundEnabled = value;
                RaisePropertyChanged(nameof(AppointmentSoundEnabled));
            }
        }

        public string MessageSoundPath
        {
            get { return _settings.MessageSoundPath; }
            set
            {
                _settings.MessageSoundPath = value;
                OnPropertyChanged(nameof(MessageSoundPath));
            }
        }
        public string CallSoundPath
        {
            get { return _settings.CallSoundPath; }
            set
            {
                _settings.CallSoundPath = value;
                OnPropertyChanged(nameof(CallSoundPath));
            }
        }
        public string AppointmentSoundPath
        {
            get { return _settings.AppointmetSoundPath; }
            set
            {
                _settings.AppointmetSoundPath = value;
                RaisePropertyChanged(nameof(AppointmentSoundPath));
            }
        }

        /// <summary>
        /// This stores the user's own folder even while DownloadPathOverriden is true. The server
        /// value is exposed separately through the read-only CustomDownloadPath.
        /// </summary>
        public string DownloadPath
        {
            get { return _settings.DownloadPath; }
            set
            {
                _settings.DownloadPath = value;
                OnPropertyChanged(nameof(DownloadPath));
            }
        }

        /// <summary>
        /// Read-only and never notified, so a binding sees the value as read when it first
        /// evaluates. A null server path makes ExpandEnvironmentVariables throw, while
        /// DownloadPathOverriden treats null as not overridden.
        /// </summary>
        public string CustomDownloadPath
        {
            // ServerCustomDownloadPath may contain %VAR% tokens, which are expanded only for
            // display.
            get { return System.Environment.ExpandEnvironmentVariables(_settings.ServerCustomDownloadPath); }
        }

        /// <summary>
        /// A non-blank server-side path overrides the user's folder and disables the picker.
        /// </summary>
        public bool DownloadPathOverriden
        {
            get { return !string.IsNullOrWhiteSpace(_settings.ServerCustomDownloadPath); }
        }

        public bool ConversationGrouping
        {
            get { return _settings.ConversationGrouping; }
            set
            {
                _settings.ConversationGrouping = value;
                OnPropertyChanged(nameof(ConversationGrouping));
            }
        }

        public bool? JoinLastConversationsToContact
        {
            get { return _settings.JoinLastConversationsToContact; }
            set
            {
                _settings.JoinLastConversationsToContact = value;
                OnPropertyChanged(nameof(JoinLastConversationsToContact));
            }
        }

        /// <summary>
        /// Stored exactly as given. Zero and negative values pass through with no range check here.
        /// </summary>
        public int JoinedMessages
        {
            get { return _settings.JoinedMessages; }
            set
            {
                _settings.JoinedMessages = value;
                OnPropertyChanged(nameof(JoinedMessages));
            }
        }

        /// <summary>
        /// Like JoinedMessages, any int is written to the settings unchecked.
        /// </summary>
        public int IdleTimeStatusChanging
        {
            get { return _settings.IdleTimeStatusChanging; }
            set
            {
                _settings.IdleTimeStatusChanging = value;
                OnPropertyChanged(nameof(IdleTimeStatusChanging));
            }
        }

        public int ContactViewType
        {
            get => _settings.ContactViewType;
            set
            {
                _settings.ContactViewType = value;
                // Raises a notification for IdleTimeStatusChanging, not for ContactViewType.
                OnPropertyChanged(nameof(IdleTimeStatusChanging));
            }
        }

        public int? SelectedLanguage
        {
            get => _settings.SelectedLanguage;
            set
            {
                // Only a real change applies the language, which avoids reloading resources on a
                // rebind.
                if (_settings.SelectedLanguage != value)
                {
                    _settings.SelectedLanguage = value;
                    RaisePropertyChanged(nameof(SelectedLanguage));
                    // Runs after the new value is stored and notified, so the settings object
                    // already holds the language. A null selection is passed on as null.
                    App.UpdateAppLanguage(value);
                }
            }
        }

        public bool HideMyTyping
        {
            // The cast throws if HideMyTyping is null.
            get => (bool)_settings.HideMyTyping;
            set
            {
                _settings.HideMyTyping = value;
                // The notification names IdleTimeStatusChanging, so bindings to HideMyTyping are
                // not refreshed by this setter.
                RaisePropertyChanged(nameof(IdleTimeStatusChanging));
            }
        }

        /// <summary>
        /// Each get returns the settings object's current list. Replacing that list on the settings
        /// side raises no notification here.
        /// </summary>
        public List<string> AvalibleContactViewTypes => _settings.AvalibleContactViewTypes;

        public List<string> AvalibleLanguages => _settings.AvalibleLanguages;

        /// <summary>
        /// A new RelayCommand is built on every get. The can-execute check reads
        /// DownloadPathOverriden live each time, so an older instance held by the view stays
        /// correct.
        /// </summary>
        public ICommand SelectDownloadPathCommand
        {
            get
            {
                return new RelayCommand(
                    SelectDownloadPathExecute,
                    SelectDownloadPathCanExecute);
            }
        }

        /// <summary>
        /// Re-evaluated by RelayCommand; disabled while a server path is in force.
        /// </summary>
        private bool SelectDownloadPathCanExecute()
        {
            return !DownloadPathOverriden;
        }

        private void SelectDownloadPathExecute()
        {
            System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog();
            // The folder is kept only when the dialog returns OK.
            if (fb.ShowDialog()== System.Windows.Forms.DialogResult.OK)
            {
                DownloadPath = fb.SelectedPath;
            }
        }


        /// <summary>
        /// Executing plays the current AppointmentSoundPath through the settings object and shows
        /// no file picker. There is no can-execute check, so the command is always enabled.
        /// </summary>
        public ICommand OpenAppointmentSound
        {
            get
            {
                return new RelayCommand(
                    OpenAppointmentSoundExecute);
            }
        }

        private void OpenAppointmentSoundExecute()
        {
            // An empty path means no sound is chosen, so nothing plays.
            if (!string.IsNullOrEmpty(AppointmentSoundPath))
                _settings.PlaySound(AppointmentSoundPath);
        }

        /// <summary>
        /// Same pattern as OpenAppointmentSound, using MessageSoundPath.
        /// </summary>
        public ICommand OpenMessageSound
        {
            get
            {
                return new RelayCommand(
                    OpenMessageSoundExecute);
            }
        }

        private void OpenMessageSoundExecute()
        {
            if (!string.IsNullOrEmpty(MessageSoundPath))
                _settings.PlaySound(MessageSoundPath);
        }

        /// <summary>
        /// Same pattern, using CallSoundPath.
        /// </summary>
        public ICommand OpenCallSound
        {
            get
            {
                return new RelayCommand(
                    OpenCallSoundExecute);
            }
        }

        private void OpenCallSoundExecute()
        {
            if (!string.IsNullOrEmpty(CallSoundPath))
                _settings.PlaySound(CallSoundPath);
        }

        /// <summary>
        /// Nothing is reloaded on navigation. Shown values come from the shared settings object,
        /// and the sound list and swatches stay as built in the constructor.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// _settings must be assigned before any property is read. The swatches are materialised
        /// once with ToList, so Primaries and Accents share the same Swatch instances rather than
        /// enumerating the provider twice.
        /// </summary>
        public OtherSettingsVM(SettingsService settings)
        {


            // The resource lookup returns null for a missing key, and the ?. then leaves
            // SettingsGroupName null instead of throwing.
            SettingsGroupName = Application.Current.Resources["General"]?.ToString();

            _settings = settings.Others;
            // The as-cast yields null if the provider returns something other than a List<string>.
            _avalibleSounds = _settings.GetAvalibleSounds();
            var list = new SwatchesProvider().Swatches.ToList();
            Primaries = new ObservableCollection<Swatch>(list);
            // Accents are the subset of the same swatches that have accent hues.
            Accents = new ObservableCollection<Swatch>(list.Where(a => a.IsAccented));

            var resource = Application.Current.Resources["GraphicalSettingsChangeRequiresRelogin"];

            // The info message is always shown, because colour changes only apply after logging in
            // again.
            Error = new DefaulErrorInfo(InfoType.Info,resource as string);
        }
    }
}
