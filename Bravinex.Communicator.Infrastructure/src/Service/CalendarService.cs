/*
 * Gives access to calendars and appointments through a cached repository and raises events
 * whenever appointments are created, changed, removed, discarded or answered. The repository is
 * only created in Initialize, so every member that touches it needs Initialize to have run first.
 * Local edits go to the repository and then raise AppointmentChanged for each affected
 * appointment. Remote changes arrive as AppointmentChangedEvent on a background thread, are
 * applied to the cache and raise the same event. CalendarWatcher listens to AppointmentDiscarded
 * and InvitationResponded to adjust its counts between polls.
 */
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO.Calendars;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Calendars;
using Prism.Events;
using Remote.Linq.DynamicQuery;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class CalendarService : IService, IInitializable
    {
        private ServiceClient client;
        private CachedCalendarRepository repository;
        private UserService service;
        private SettingsService settings;

        public event EventHandler<Appointment> AppointmentChanged;

        public event EventHandler<Appointment> InvitationResponded;

        public event EventHandler<Appointment> AppointmentDiscarded;

        /// <summary>
        /// Recomputed from the cache on every read, so the filters in the appointment queries below
        /// evaluate it once per appointment.
        /// </summary>
        public int DefaultCalendarId => this.GetAllCalendars().FirstOrDefault(c => c.IsMine).Id;

        public CalendarService(ServiceClient client, UserService service, SettingsService settings, IEventAggregator events)
        {
            this.client = client;
            this.service = service;
            this.settings = settings;

            // With BackgroundThread the handler runs off the publisher's thread, so
            // AppointmentChanged subscribers can be called from a background thread.
            events.GetEvent<AppointmentChangedEvent>().Subscribe(Events_OnAppointmentChanged, ThreadOption.BackgroundThread);
        }

        public List<Appointment> CreateAppointment(Appointment appointment, List<string> participantsIds)
        {
            var list = repository.CreateAppointment(appointment, participantsIds);
            // One AppointmentChanged event is raised for each appointment the repository returns,
            // not just once for the input.
            foreach (var appt in list)
            {
                this.AppointmentChanged?.Invoke(this, appt);
            }

            return list;
        }

        public void Dispose()
        {
        }

        public IEnumerable<Calendar> GetAllCalendars()
        {
            return repository.GetCalendarsFromCache();
        }

        public Appointment GetAppointment(int id)
        {
            return this.repository.GetAppointmentFromCache(id);
        }

        public IEnumerable<Appointment> GetAppointments(DateTimeRange range)
        {
            return repository.GetMyAppointments(new CalendarFilterDTO(range.From, range.To));
        }

        public IEnumerable<Appointment> GetAppointmentsWithUnansweredInvitations(DateTimeRange range)
        {
            // An invitation counts as unanswered when the appointment is outside the user's own
            // default calendar and the current user's status is still Default.
            return GetAppointments(range)
                .Where(a => a.CalendarId != DefaultCalendarId && a.GetInvitationStatus(service.MyId) == InvitationStatus.Default);
        }

        public IEnumerable<Appointment> GetCurrentAppointmentsWithInvitations()
        {
            // The window is one month either side of now; called on 15 March it covers 15 February
            // to 15 April.
            return GetAppointments(new DateTimeRange(DateTime.Now.AddMonths(-1), DateTime.Now.AddMonths(1)))
                .Where(a => a.CalendarId != DefaultCalendarId);
        }

        public Calendar GetCalendar(int id)
        {
            return repository.GetCalendarFromCache(id);
        }

        public AppointmentCycle GetAppointmentCycle(int cycleId)
        {
            // Fetched straight from the remote client each time, bypassing the cache.
            var cycle = client.Call(c => c.GetAppointmentCycle(cycleId));
            return new AppointmentCycle(cycle);
        }

        public IEnumerable<Appointment> GetForeignAppointments(int calendarId, DateTimeRange range)
        {
            var appointments = repository.GetAppointmentsFromForeignCalendar(calendarId, new CalendarFilterDTO(range.From, range.To));
            foreach (var a in appointments)
            {
                // Details stay visible if the foreign calendar shares them or the current user
                // takes part; otherwise ClearDetails strips them before the list is returned.
                a.AreDetailsViewable = (a.Calendar.AreDetailsViewable || a.GetParticipant(service.MyId) != null);
                if (!a.AreDetailsViewable)
                {
                    a.ClearDetails();
                }
            }

            // Rejected invitations are filtered out only after the loop above has already adjusted
            // every appointment.
            return appointments.Where(a => !a.IsInvitationStatus(InvitationStatus.Rejected));
        }

        public IEnumerable<Appointment> GetUpcomingAppointments()
        {
            DateTime now = DateTime.Now;

            // Start minus now under 15 minutes also matches appointments already started or past:
            // at 10:00, a 10:05 start gives 5 minutes and a 9:00 start gives -60 minutes, both
            // kept unless discarded.
            return repository.DownloadAppointmentsFromDaySpan(-30, 30).Where(a => a.GetDiscardStatus(service.MyId) == DiscardStatus.Default && (a.Start - now) < TimeSpan.FromMinutes(15));
        }

        public void Initialize()
        {
            repository = new CachedCalendarRepository(client, service);
        }

        public void RemoveAppointment(Appointment appointment, bool removeWholeSeries = false)
        {
            // ToList collects every removed appointment before any handler runs.
            foreach (var appt in repository.RemoveAppointment(appointment, removeWholeSeries).ToList())
            {
                this.AppointmentChanged?.Invoke(this, appt);
            }
        }

        public Appointment UpdateAppointment(Appointment appointment, List<string> participantsIds)
        {
            var result = repository.UpdateAppointment(appointment, participantsIds);
            this.AppointmentChanged?.Invoke(this, result);

            return result;
        }

        public void UpdateCalendarSharing(int calendarId, List<CalendarPermissionDTO> permissions)
        {
            var calendar = repository.GetCalendarFromCache(calendarId);
            repository.UpdateCalendarSharing(calendar, permissions);

            // After the server update, the cached calendar's permissions are replaced so the cache
            // matches without a reload.
            calendar.Data.Permisssions = permissions;
        }

        public void UpdateDiscardStatus(int appointmentId, DiscardStatus status)
        {
            var appointment = repository.GetAppointmentFromCache(appointmentId);
            repository.UpdateDiscardStatus(appointment, status, service.MyId);

            // Only the Discarded status raises AppointmentDiscarded; other statuses update
            // silently.
            if (status == DiscardStatus.Discarded)
            {
                this.AppointmentDiscarded?.Invoke(this, appointment);
            }
        }

        public void UpdateInvitationStatus(int appointmentId, InvitationStatus status)
        {
            var appointment = repository.GetAppointmentFromCache(appointmentId);
            repository.UpdateInvitationStatus(appointment, status, service.MyId);

            // Raised for every status, including Default.
            this.InvitationResponded?.Invoke(this, appointment);
        }

        private void Events_OnAppointmentChanged(AppointmentChangedPayload change)
        {
            var type = change.ChangeType;
            var appt = new Appointment(change.Appointment, true);

            // A change type other than these three leaves the cache untouched but still raises
            // AppointmentChanged.
            if (type == CRUDChangeType.Create)
            {
                repository.AddAppointmentToCache(appt);
            }
            else if (type == CRUDChangeType.Update)
            {
                repository.UpdateAppointmentInCache(appt);
            }
            else if (type == CRUDChangeType.Delete)
            {
                repository.RemoveAppointmentFromCache(appt.Id);
            }

            this.AppointmentChanged?.Invoke(this, appt);
        }
    }
}
