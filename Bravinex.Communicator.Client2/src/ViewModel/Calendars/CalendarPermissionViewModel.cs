using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO.Calendars;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// One user a calendar is shared with and what the user may see of it; changing Permission
    /// changes the model, which is sent when the sharing is saved.
    /// </summary>
    public class CalendarPermissionViewModel : BindableBase
    {
        public CalendarPermissionViewModel(CalendarPermissionDTO model)
        {
            Model = model;
            // User stays null when no UserFactory instance exists yet.
            User = UserFactory.Instance?.Create(model.UserId);
        }

        public CalendarPermissionDTO Model { get; }

        public UserVM User { get; }

        public CalendarPermissionType Permission
        {
            get => Model.Permission;
            set
            {
                if (Model.Permission != value)
                {
                    Model.Permission = value;
                    RaisePropertyChanged();
                }
            }
        }
    }
}
