/*
 * Adds an in-memory cache of calendars and appointments on top of CalendarRepository. The
 * constructor loads the user's calendars and the appointments around today. Later requests for the
 * user's own appointments are answered from memory once every week of the requested range has been
 * fetched; CalendarsWeekCacheIds tracks those weeks. Create, update and remove calls go to the
 * server through the base class first and only then change the cache, so an exception from the
 * server leaves the cache as it was. Appointments from foreign calendars are not cached, only
 * linked to the cached calendar object.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Service {
    public class CachedCalendarRepository : CalendarRepository {
        public CachedCalendarRepository(ServiceClient client, UserService service) : base(client, service) {
            // calendars must exist before appointments are downloaded, since each fetched
            // appointment is added to it.
            calendars = new Infrastructure.Model.Calendars.Calendars(DownloadCalendars());
            // The -30 and 30 are ignored by the override, which uses 31 days either way.
            DownloadAppointmentsFromDaySpan(-30, 30);
        }

        public override List<Calendar> DownloadCalendars() {
            return base.DownloadCalendars();
        }

        public override List<Appointment> GetMyAppointments(CalendarFilterDTO filter) {
            var range = new DateTimeRange(filter.From, filter.To).ToAbsoluteWeekRange();
            var result = new List<Appointment>();
            // Send request only if there are some uncached weeks in the given range
            if (cachedWeeks.TryCacheAbsoluteWeeks(range)) {
                // If even one week is uncached, the whole widened range is fetched, not just the
                // missing weeks.
                try {
                    result = base.GetMyAppointments(new CalendarFilterDTO(range.From, range.To));
                } catch {
                    // Forget the marked weeks so they are requested again later.
                    cachedWeeks = new CalendarsWeekCacheIds();
                    throw;
                }
                // Fetched appointments are added, or replace cached ones with the same id, so
                // overlapping fetches add no duplicates.
                result.ForEach(AddAppointmentToCache);
            } else {
                // Every week was cached, so the same widened range is answered from memory.
                result = calendars.GetAppointments(range);
            }
            return result;
        }

        /// <summary>
        /// These are fetched from the server on each call and pointed at the cached Calendar object
        /// with that id.
        /// </summary>
        public override List<Appointment> GetAppointmentsFromForeignCalendar(int calendarId, CalendarFilterDTO filter) {
            var list = base.GetAppointmentsFromForeignCalendar(calendarId, filter);
            var foreignCalendar = calendars.GetCalendar(calendarId);
            foreach(var a in list) {
                a.SetCalendar(foreignCalendar);
            }
            return list;
        }

        public Appointment GetAppointmentFromCache(int id) {
            return calendars.GetAppointment(id);
        }

        public Calendar GetCalendarFromCache(int calendarId) {
            // Returns null when the id is not cached.
            calendars.AsReadOnlyDictionary().TryGetValue(calendarId, out var calendar);
            return calendar;
        }

        public IEnumerable<Calendar> GetCalendarsFromCache() {
            return calendars.AsReadOnlyDictionary().Values;
        }

        public override List<Appointment> CreateAppointment(Appointment appointment, List<string> participantsIds) {
            var list = base.CreateAppointment(appointment, participantsIds);
            list.ForEach(AddAppointmentToCache);
            return list;
        }

        /// <summary>
        /// The server call is synchronous, so the participant entry on the given object changes
        /// only after it returns without an exception.
        /// </summary>
        public void UpdateInvitationStatus(Appointment appointment, InvitationStatus status, string participantId) {
            client.Call(c => c.UpdateAppointmentInvitationStatus(appointment.Id, status));
            appointment.GetParticipant(participantId).InvitationStatus = status;
        }

        public void UpdateDiscardStatus(Appointment appointment, DiscardStatus status, string participantId) {
            client.Call(c => c.UpdateAppointmentDiscardStatus(appointment.Id, status));
            appointment.GetParticipant(participantId).DiscardStatus = status;
        }

        public override Appointment UpdateAppointment(Appointment appointment, List<string> participantsIds) {
            var newAppointment = base.UpdateAppointment(appointment, participantsIds);
            calendars.UpdateAppointment(newAppointment);
            return newAppointment;
        }

        /// <summary>
        /// This is an iterator: neither the server call nor the cache removal runs until the caller
        /// enumerates the result. ToList forces the base iterator, which would otherwise never make
        /// its server call. For a series, every cached appointment with the same CycleId is removed
        /// and yielded.
        /// </summary>
        public override IEnumerable<Appointment> RemoveAppointment(Appointment appointment, bool removeWholeSeries = false) {
            base.RemoveAppointment(appointment, removeWholeSeries).ToList();
            if(removeWholeSeries) {
                var appointments = calendars.GetAllAppointments().Where(a => a.CycleId == appointment.CycleId);
                foreach (var a in appointments) {
                    calendars.RemoveAppointment(a);
                    yield return a;
                }
            } else {
                calendars.RemoveAppointment(appointment);
                yield return appointment;
            }
        }

        /// <summary>
        /// The arguments are ignored; the span is 31 days before and after the current local time.
        /// </summary>
        public override List<Appointment> DownloadAppointmentsFromDaySpan(int daysMinus, int daysPlus) {
            return GetMyAppointments(new CalendarFilterDTO(now.AddDays(-31), now.AddDays(31)));
        }

        /// <summary>
        /// If the appointment's calendar is not cached yet, one is built for it first. An id
        /// already present is updated rather than added twice.
        /// </summary>
        public void AddAppointmentToCache(Appointment appointment) {
            Calendar calendar;
            if(!calendars.AsReadOnlyDictionary().TryGetValue(appointment.CalendarId, out calendar)) {
                calendar = CalendarForAppointment(appointment);
                calendars.AddCalendar(calendar);
            }

            if (calendar.GetAppointment(appointment.Id) == null) {
                calendar.AddAppointment(appointment);
            } else {
                calendar.UpdateAppointment(appointment);
            }
        }

        public void UpdateAppointmentInCache(Appointment appointment) {
            AddAppointmentToCache(appointment);
        }

        public void RemoveAppointmentFromCache(int id) {
            calendars.RemoveAppointment(id);
        }

        /// <summary>
        /// The author becomes the owner, and the author's display name becomes the name, or null if
        /// the user is unknown.
        /// </summary>
        Calendar CalendarForAppointment(Appointment appointment) {
            return new Calendar(
                new CalendarDTO {
                    Id = appointment.CalendarId,
                    OwnerId = appointment.AuthorId,
                    Name = userService.GetUser(appointment.AuthorId)?.DisplayName
                },
                userService
            );
        }

        Infrastructure.Model.Calendars.Calendars calendars;
        /// <summary>
        /// Replaced by a new empty instance when a fetch fails.
        /// </summary>
        CalendarsWeekCacheIds cachedWeeks = new CalendarsWeekCacheIds();
    }
}
