/*
 * Backs the dialog for composing a statement: it holds the title, description, importance, dates
 * and recipient list, checks them through INotifyDataErrorInfo, and reports the user's choice by
 * raising ResultReturned with true for save or false for cancel. Recipients live as
 * AppointmentParticipantDTO items in a private ObservableCollection, and InvitedUsers is built
 * over it with a factory that makes one AppointmentParticipantViewModel per item. The select-users
 * dialog adds to that inner collection and RemoveParticipant removes from it. After each change
 * both raise PropertyChanged and ErrorsChanged, so bound controls query GetErrors again.
 */
using Bravinex.Communicator.Client2.ViewModel.Calendars;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Service;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Statements
{
    public class CreateStatementViewModel : BindableBase, INotifyDataErrorInfo, IResultWindow
    {
        private DateTime endDate;
        private DateTime startDate;
        private ServiceClient client;
        private UserService userService;
        private DateTime? publishDate;
        /// <summary>
        /// Every add and remove in this class works on this instance. It is created in the field
        /// initializer so it already exists when the constructor builds InvitedUsers over it.
        /// </summary>
        private ObservableCollection<AppointmentParticipantDTO> invitedUsers = new ObservableCollection<AppointmentParticipantDTO>();
        /// <summary>
        /// The eventAggregator argument is not kept. Author is taken from userService.GetMyself(),
        /// and each command is bound to a private handler.
        /// </summary>
        public CreateStatementViewModel(ServiceClient client, IEventAggregator eventAggregator, UserService userService)
        {
            this.client = client;
            this.userService = userService;
            Author = new UserVM(userService.GetMyself());
            AddParticipantsCommand = new DelegateCommand(OpenSelectUsersDialog);
            RemoveParticipantCommand = new DelegateCommand<string>(RemoveParticipant);
            SaveCommand = new DelegateCommand(ExecuteSave);
            CancelCommand = new DelegateCommand(ExecuteCancel);
            // The lambda captures userService, so each AppointmentParticipantViewModel made for a
            // DTO gets the same service.
            InvitedUsers = new ObservableViewModelCollection<AppointmentParticipantViewModel, AppointmentParticipantDTO>(invitedUsers, x => new AppointmentParticipantViewModel(x, userService));
        }
        
        public DelegateCommand AddParticipantsCommand { get; }
        public DelegateCommand<string> RemoveParticipantCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public StatementVM Statement { get; }

        public DateTime EndDate
        {
            get => endDate;
            set
            {
                // SetProperty returns false when the value is unchanged, so nothing after it runs
                // for a repeated value.
                if (SetProperty(ref endDate, value))
                {
                    UpdateModelDates();
                    // Raising ErrorsChanged for StartDate lets a binding on the other date re-read
                    // its errors whenever this one moves.
                    RaiseValidationChanged(nameof(StartDate));
                }
            }
        }

        public ObservableViewModelCollection<AppointmentParticipantViewModel, AppointmentParticipantDTO> InvitedUsers { get; set; }
        public DateTime StartDate
        {
            get => startDate;
            set
            {
                if (SetProperty(ref startDate, value))
                {
                    UpdateModelDates();
                    RaiseValidationChanged(nameof(EndDate));
                }
            }
        }
        public DateTime? PublishDate
        {
            get => publishDate;
            set
            {
                if (SetProperty(ref publishDate, value))
                {
                    UpdateModelDates();
                    RaiseValidationChanged(nameof(PublishDate));
                }
            }
        }
        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        private string description;
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }
        private bool isImportant;
        public bool IsImportant
        {
            get => isImportant;
            set => SetProperty(ref isImportant, value);
        }
        public UserVM Author { get; set; }
        public AppointmentStatusesVM Statuses { get; }

        private bool hasErrors;
        /// <summary>
        /// Each read recomputes the flag by running every check through GetErrors("All").
        /// SetProperty stores the result and raises PropertyChanged only when it flips. For
        /// example, an empty Title with a description and one recipient gives one message, so the
        /// count is 1 and the flag is true.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                SetProperty(ref hasErrors, GetErrors("All").Cast<string>().Count() > 0);
                return hasErrors;
            }
        }

        private void ExecuteCancel()
        {
            ResultReturned?.Invoke(this, false);
        }

        private void ExecuteSave()
        {
            ResultReturned?.Invoke(this, true);
        }

        /// <summary>
        /// Matches by InvitedUserId and removes only the first match. An unknown id changes nothing
        /// and raises no notification.
        /// </summary>
        private void RemoveParticipant(string userId)
        {
            var existingUser = invitedUsers.FirstOrDefault(u => u.InvitedUserId == userId);
            if (existingUser != null)
            {
                invitedUsers.Remove(existingUser);
                RaisePropertyChanged(nameof(InvitedUsers));
                RaiseValidationChanged(nameof(InvitedUsers));
            }
        }

        public string WindowsTitle => (string)Application.Current.Resources["AdministratorStatement"];

        public WindowStartupLocation StartupLocation => WindowStartupLocation.CenterOwner;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public event EventHandler<object> ResultReturned;

        /// <summary>
        /// "All" runs every check, and each other name runs only its own check. Names outside
        /// Title, Description and InvitedUsers, null included, yield nothing. This is an iterator,
        /// so the checks run only as the caller enumerates it.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if ((propertyName == "All" || propertyName == "Title") && string.IsNullOrWhiteSpace(Title))
            {
                yield return (string)Application.Current.Resources["TitleCannotBeEmpty"];
            }

            if ((propertyName == "All" || propertyName == "Description") && string.IsNullOrWhiteSpace(Description))
            {
                yield return (string)Application.Current.Resources["ContentCannotBeEmpty"];
            }

            if ((propertyName == "All" || propertyName == "InvitedUsers") && !InvitedUsers.Any())
            {
                yield return (string)Application.Current.Resources["RecipientsCannotBeEmpty"];
            }
        }

        private async void OpenSelectUsersDialog()
        {
            // This query is lazy and runs only when Except enumerates it on the next lines.
            var selectedUsersIds = invitedUsers.Select(u => u.InvitedUserId);
            var allUsersIds = userService.GetUsersIds();
            // Except drops users who are already invited. Because it has set semantics, it also
            // drops duplicate ids in the full list.
            var possibleUsersIds = allUsersIds.Except(selectedUsersIds);
            var possibleUsers = userService.GetUsersByIds(possibleUsersIds);
            var vm = new SelectUsersConfirmationVM(possibleUsers.ToList(), userService);
            var dialog = new Views.User.SelectUsersDialog(vm);
            // Waits on the DialogHost registered as "AppointmentDialog". The result is unboxed to
            // bool, so the dialog has to close with a boolean value.
            var result = await DialogHost.Show(dialog, "AppointmentDialog");
            if ((bool)result)
            {
                // The new DTOs carry only InvitedUserId.
                var toAdd = vm.SelectedUsers.Select(u => new AppointmentParticipantDTO { InvitedUserId = u.Id });
                invitedUsers.AddRange(toAdd);
                RaisePropertyChanged(nameof(InvitedUsers));
                RaiseValidationChanged(nameof(InvitedUsers));
            }
        }
        /// <summary>
        /// Raises one ErrorsChanged event for each name passed, in the order given.
        /// </summary>
        private void RaiseValidationChanged(params string[] properties)
        {
            foreach (var property in properties)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(property));
            }
        }

        private void UpdateModelDates()
        {
        }
    }
}
