using System.Collections.Generic;
using System.Linq;
using Bravinex.Communicator.Common.DTO.Calendars;

namespace Bravinex.Communicator.Client2
{
    /// <summary>
    /// Copies of calendar data for the edit dialogs, so what a dialog changes stays out of the data
    /// already shown until it is saved.
    /// </summary>
    public static class CalendarDtoExtensions
    {
        /// <summary>
        /// A copy with copies of its participants; the cycle is shared.
        /// </summary>
        public static AppointmentDTO Clone(this AppointmentDTO appointment)
        {
            return new AppointmentDTO
            {
                Id = appointment.Id,
                AuthorId = appointment.AuthorId,
                CalendarId = appointment.CalendarId,
                CycleId = appointment.CycleId,
                IndexInCycle = appointment.IndexInCycle,
                Cycle = appointment.Cycle,
                Subject = appointment.Subject,
                Description = appointment.Description,
                Location = appointment.Location,
                StartDate = appointment.StartDate,
                EndDate = appointment.EndDate,
                Status = appointment.Status,
                CreatedOnDate = appointment.CreatedOnDate,
                UpdatedOnDate = appointment.UpdatedOnDate,
                Participants = appointment.Participants?.Select(p => new AppointmentParticipantDTO
                {
                    Id = p.Id,
                    AppointmentId = p.AppointmentId,
                    InvitedUserId = p.InvitedUserId,
                    InvitationStatus = p.InvitationStatus,
                    DiscardStatus = p.DiscardStatus
                }).ToList() ?? new List<AppointmentParticipantDTO>()
            };
        }

        /// <summary>
        /// A copy with copies of its permissions and no appointments.
        /// </summary>
        public static CalendarDTO CloneWithoutAppointments(this CalendarDTO calendar)
        {
            return new CalendarDTO
            {
                Id = calendar.Id,
                Name = calendar.Name,
                OwnerId = calendar.OwnerId,
                CreatedOnDate = calendar.CreatedOnDate,
                UpdatedOnDate = calendar.UpdatedOnDate,
                Permisssions = calendar.Permisssions?.Select(p => new CalendarPermissionDTO
                {
                    Id = p.Id,
                    CalendarId = p.CalendarId,
                    UserId = p.UserId,
                    Permission = p.Permission
                }).ToList() ?? new List<CalendarPermissionDTO>()
            };
        }
    }
}
