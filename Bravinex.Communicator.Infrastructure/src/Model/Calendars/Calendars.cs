/*
 * Indexes calendars by id and routes appointment updates and removals to the owning calendar,
 * while flattening all appointments for lookup by id or start-time range. The read-only dictionary
 * view shares the live map, so later AddCalendar calls show through it.
 */
using Bravinex.Communicator.Common.Tools;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Bravinex.Communicator.Infrastructure.Model.Calendars
{
    public class Calendars : IEnumerable<Calendar>
    {
        private Dictionary<int, Calendar> _calendars;
        public Calendars(IEnumerable<Calendar> calendars)
        {
            _calendars = new Dictionary<int, Calendar>();
            foreach (Calendar c in calendars)
            {
                AddCalendar(c);
            }
        }

        public void UpdateAppointment(Appointment appointment)
        {
            // Throws KeyNotFoundException if appointment.CalendarId has no calendar; the id-based
            // RemoveAppointment below does nothing instead.
            _calendars[appointment.CalendarId].UpdateAppointment(appointment);
        }

        public void RemoveAppointment(Appointment appointment)
        {
            _calendars[appointment.CalendarId].RemoveAppointment(appointment);
        }

        public void RemoveAppointment(int id)
        {
            // Searches every calendar for the id; when none matches, FirstOrDefault returns a
            // default pair whose null Value skips the call.
            _calendars.FirstOrDefault(c => c.Value.Appointments.Any(a => a.Id == id)).Value?.RemoveAppointment(id);
        }

        public void AddCalendar(Calendar calendar)
        {
            // A later calendar with the same Id replaces an earlier one instead of throwing.
            _calendars[calendar.Id] = calendar;
        }

        public Calendar GetCalendar(int calendarId)
        {
            return _calendars[calendarId];
        }

        public Appointment GetAppointment(int id)
        {
            return _calendars.Values.SelectMany(c => c.Appointments).FirstOrDefault(c => c.Id == id);
        }

        public List<Appointment> GetAppointments(DateTimeRange range)
        {
            // Both ends are inclusive and only Start is tested, so an appointment starting before
            // range.From but still running is left out.
            return _calendars.Values.SelectMany(c => c.Appointments).Where(a => a.Start >= range.From && a.Start <= range.To).ToList();
        }

        public IReadOnlyDictionary<int, Calendar> AsReadOnlyDictionary()
        {
            return _calendars;
        }

        public List<Appointment> GetAllAppointments()
        {
            return _calendars.Values.SelectMany(c => c.Appointments).ToList();
        }

        public IEnumerator<Calendar> GetEnumerator()
        {
            return _calendars.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
