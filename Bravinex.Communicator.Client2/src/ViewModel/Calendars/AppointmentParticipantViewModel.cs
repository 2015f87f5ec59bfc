using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Mvvm;

namespace Bravinex.Communicator.Client2.ViewModel.Calendars
{
    /// <summary>
    /// One invited user of an appointment (or recipient of a statement) with the user's answer.
    /// </summary>
    public class AppointmentParticipantViewModel : BindableBase
    {
        public AppointmentParticipantViewModel(AppointmentParticipantDTO model, UserService userService)
        {
            Model = model;
            var user = userService.GetUser(model.InvitedUserId);
            User = user == null ? null : new UserVM(user, userService);
        }

        public AppointmentParticipantDTO Model { get; }

        public string UserId => Model.InvitedUserId;

        /// <summary>
        /// Null when the user is not known.
        /// </summary>
        public UserVM User { get; }

        public InvitationStatus InvitationStatus => Model.InvitationStatus;
    }
}
