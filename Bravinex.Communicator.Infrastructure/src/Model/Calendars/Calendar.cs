/*
 * Wraps a CalendarDTO and works out, once at construction, what the UserService's current user may
 * see. That visibility is passed to each Appointment built from the DTO's list, and the
 * Appointments list is then kept by the add, update and remove methods. AddAppointment and
 * UpdateAppointment attach this calendar to the appointment, which its ownership checks depend on;
 * appointments created in the constructor are not attached.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Model.Calendars
{
    public class Calendar
    {
        private UserService userService;

        public Calendar(CalendarDTO dto, UserService userService)
        {
            this.userService = userService;
            Data = dto;
            // A user with no permission entry, or a calendar with no permission list, is treated
            // as None.
            Permission = GetPermission(userService.MyId)?.Permission ?? CalendarPermissionType.None;
            // Owners always see details; other users see them only with the Details permission.
            AreDetailsViewable = IsMine || Permission == CalendarPermissionType.Details;
            // Stays null when the DTO has no appointment list, and in that case the list methods
            // below throw.
            Appointments = dto.Appointments?.ConvertAll(a =>
            {
                return new Appointment(a, AreDetailsViewable);
            });
        }

        public List<Appointment> Appointments { get; set; }
        public CalendarPermissionType Permission { get; }
        public bool AreDetailsViewable { get; }
        public DateTime CreatedOnDate => Data.CreatedOnDate;
        public CalendarDTO Data { get; }
        public int Id => Data.Id;
        public bool IsMine => Data.OwnerId == userService?.MyId;
        public string Name { get => Data.Name; set => Data.Name = value; }
        public ExtendedUser Owner => userService?.GetUser(Data.OwnerId);
        /// <summary>
        /// An unknown id gives a null lookup, and removing null from a list that holds no null
        /// leaves it unchanged.
        /// </summary>
        public void RemoveAppointment(int id)
        {
            Appointment appointment = GetAppointment(id);
            RemoveAppointment(appointment);
        }

        public string OwnerId => Data.OwnerId;
        public List<CalendarPermissionDTO> Permissions => Data.Permisssions;
        public DateTime? UpdatedOnDate => Data.UpdatedOnDate;

        public void AddAppointment(Appointment appointment)
        {
            appointment.SetCalendar(this);
            Appointments.Add(appointment);
        }

        public void RemoveAppointment(Appointment appointment)
        {
            Appointments.Remove(appointment);
        }

        public void UpdateAppointment(Appointment appointment)
        {
            appointment.SetCalendar(this);
            // Throws if no appointment has the same Id; otherwise the new object takes the old
            // one's place, so the list order is kept.
            var old = Appointments.First(a => a.Id == appointment.Id);
            var index = Appointments.IndexOf(old);
            Appointments[index] = appointment;
        }

        public Appointment GetAppointment(int id)
        {
            return Appointments.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// Returns the first entry for the user, or null when the permission list is missing or has
        /// no entry for them.
        /// </summary>
        public CalendarPermissionDTO GetPermission(string userId)
        {
            var perms = Permissions;
            if (perms == null)
                return null;

            return perms.FirstOrDefault(p => p.UserId == userId);
        }
    }
}
