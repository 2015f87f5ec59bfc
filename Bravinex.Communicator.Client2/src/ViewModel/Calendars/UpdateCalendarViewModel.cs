/*
 * Edits a calendar's participant permissions. The model's Permissions list and the local
 * _permissions collection are kept in step by hand, and Permissions wraps the local one as
 * CalendarPermissionViewModel items for binding. Adding opens a user picker limited to users who
 * have no entry yet, and on confirmation appends a CalendarPermissionDTO carrying only the user
 * id. Removing deletes the selected entry from both lists.
 */
using Bravinex.Communicator.Client2.Views.User;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Infrastructure.MVVM;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Events;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    public class UpdateCalendarViewModel : CalendarViewModel
    {
        private Calendar model;
        private UserService userService;
        private CalendarPermissionViewModel selectedPermission;
        private ObservableCollection<CalendarPermissionDTO> _permissions;

        public DelegateCommand AddParticipantsCommand { get; }
        public DelegateCommand RemoveParticipantCommand { get; }

        public CalendarPermissionViewModel SelectedPermission
        {
            get
            {
                return selectedPermission;
            }
            set
            {
                if (SetProperty(ref selectedPermission, value))
                {
                    // Lets the remove command enable or disable as the selection appears or
                    // clears.
                    RemoveParticipantCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableViewModelCollection<CalendarPermissionViewModel, CalendarPermissionDTO> Permissions { get; }

        /// <summary>
        /// Builds on an empty CalendarDTO and leaves the commands, services and Permissions null.
        /// </summary>
        public UpdateCalendarViewModel() : base(new Calendar(new CalendarDTO(), null), null)
        {

        }

        public UpdateCalendarViewModel(Calendar calendar, UserService userService, IEventAggregator eventAggregator) : base(calendar, eventAggregator)
        {
            model = calendar;
            this.userService = userService;

            AddParticipantsCommand = new DelegateCommand(OpenSelectUsersDialog);
            RemoveParticipantCommand = new DelegateCommand(RemoveParticipant, () =>
            {
                return SelectedPermission != null;
            });

            // A separate collection from model.Permissions, so every add and remove below is
            // applied to both lists.
            _permissions = new ObservableCollection<CalendarPermissionDTO>(model.Permissions);
            Permissions = new ObservableViewModelCollection<CalendarPermissionViewModel, CalendarPermissionDTO>(_permissions, c => new CalendarPermissionViewModel(c));
        }

        private void RemoveParticipant()
        {
            // Also guards direct calls, because the command's own check only runs when it is
            // invoked through the command.
            if (SelectedPermission == null)
            {
                return;
            }

            model.Permissions.Remove(SelectedPermission.Model);
            _permissions.Remove(SelectedPermission.Model);
        }

        private async void OpenSelectUsersDialog()
        {
            IEnumerable<string> usersIds = model.Permissions.Select(u => u.UserId);
            // Offers only users whose id has no permission entry yet; Except also drops any
            // duplicate ids.
            IEnumerable<string> userIdsNotPresentInPermissions = userService.GetUsersIds().Except(usersIds);
            IEnumerable<ExtendedUser> users = userService.GetUsersByIds(userIdsNotPresentInPermissions);

            var vm = new ViewModel.Users.SelectUsersConfirmationVM(users.ToList(), userService);
            var view = new SelectUsersDialog(vm);

            // Needs a DialogHost with the "AppointmentDialog" identifier to be open, and the
            // dialog must close with a bool, since the cast throws on anything else.
            if ((bool)await DialogHost.Show(view, "AppointmentDialog"))
            {
                // Each new entry carries only UserId; its other fields keep their DTO defaults.
                List<CalendarPermissionDTO> permissions = vm.SelectedUsers.Select(u => new CalendarPermissionDTO { UserId = u.Id }).ToList();
                _permissions.AddRange(permissions);
                model.Permissions.AddRange(permissions);
            }
        }
    }
}
