/*
 * Wraps the ServiceClient calendar calls and converts the returned DTOs into Appointment and
 * Calendar models, each appointment built with detailsViewable set to true. The methods are
 * virtual so that CachedCalendarRepository can add its cache around them.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using System;
using System.Collections.Generic;

namespace Bravinex.Communicator.Infrastructure.Service {
    public class CalendarRepository {
        protected ServiceClient client;
        protected UserService userService;
        public CalendarRepository(ServiceClient client, UserService service) {
            this.client = client;
            this.userService = service;
        }

        /// <summary>
        /// Local time, used as the centre of the downloaded day span.
        /// </summary>
        protected DateTime now => DateTime.Now;

        public virtual List<Appointment> CreateAppointment(Appointment appointment, List<string> participantsIds)
            => client.Call(s => s.CreateAppointment(appointment.Data, participantsIds)).ConvertAll(a => new Appointment(a, detailsViewable: true));

        public virtual List<Appointment> GetMyAppointments(CalendarFilterDTO filter) 
            => client.Call(s => s.GetAppointments(filter)).ConvertAll(a => new Appointment(a, detailsViewable: true));

        public virtual List<Appointment> GetAppointmentsFromForeignCalendar(int calendarId, CalendarFilterDTO filter)
            => client.Call(s => s.GetAppointmentsFromCalendar(calendarId, filter)).ConvertAll(a => new Appointment(a, detailsViewable: true));

        /// <summary>
        /// The arguments are ignored: with now at noon, the filter runs from noon 31 days back to
        /// noon 31 days ahead.
        /// </summary>
        public virtual List<Appointment> DownloadAppointmentsFromDaySpan(int daysMinus, int daysPlus)
            => GetMyAppointments(new CalendarFilterDTO(now.AddDays(-31), now.AddDays(31)));

        public virtual List<Calendar> DownloadCalendars()
            => client.Call(s => s.GetMyCalendars())
                .ConvertAll(c => new Calendar(c, userService));

        /// <summary>
        /// As an iterator this makes the server call only when enumerated, for example through
        /// ToList, and then yields the same appointment that was passed in.
        /// </summary>
        public virtual IEnumerable<Appointment> RemoveAppointment(Appointment appointment, bool removeWholeSeries = false) {
            client.Call(s => s.RemoveAppointment(appointment.Id, removeWholeSeries));
            yield return appointment;
        }

        /// <summary>
        /// Returns a new object built from the server reply and leaves the passed appointment
        /// unchanged.
        /// </summary>
        public virtual Appointment UpdateAppointment(Appointment appointment, List<string> participantsIds) {
            return new Appointment(client.Call(s => s.UpdateAppointment(appointment.Data, participantsIds)), detailsViewable: true);
        }

        public virtual void UpdateCalendarSharing(Calendar calendar, List<CalendarPermissionDTO> permissions) {
            client.Call(s => s.UpdateCalendarPermissions(calendar.Id, permissions));
        }
    }
}
