/*
 * Pairs an AppointmentCycleDTO, whose fields the properties pass straight through to, with a
 * RecurenceOptions object kept beside it.
 */
using Bravinex.Communicator.Common.DTO.Calendars;
using System;

namespace Bravinex.Communicator.Infrastructure.Model.Calendars
{
    public class AppointmentCycle
    {
        public AppointmentCycleDTO Data { get; private set; }

        /// <summary>
        /// Defaults to a period from today's midnight to the same date one month later, with a
        /// one-hour event starting now.
        /// </summary>
        public AppointmentCycle()
        {
            Data = new AppointmentCycleDTO();
            RecurenceOptions = new RecurenceOptions();
            InclusiveStart = DateTime.Now.Date;
            ExclusiveEnd = DateTime.Now.Date.AddMonths(1);
            EventStartDate = DateTime.Now;
            EventEndDate = DateTime.Now.AddHours(1);
        }

        public AppointmentCycle(AppointmentCycleDTO data)
        {
            // RecurenceOptions is parsed from the Cycle string only here; later assignments to
            // Cycle or to RecurenceOptions do not update each other.
            RecurenceOptions = RecurenceOptions.FromString(data.Cycle);
            Data = data;
        }

        public int Id { get => Data.Id; set => Data.Id = value; }

        public string AuthorId { get => Data.AuthorId; set => Data.AuthorId = value; }

        public int CalendarId { get => Data.CalendarId; set => Data.CalendarId = value; }

        public DateTime InclusiveStart { get => Data.InclusiveStart; set => Data.InclusiveStart = value; }

        public DateTime ExclusiveEnd { get => Data.ExclusiveEnd; set => Data.ExclusiveEnd = value; }

        public DateTime EventStartDate { get => Data.EventStartDate; set => Data.EventStartDate = value; }

        public DateTime EventEndDate { get => Data.EventEndDate; set => Data.EventEndDate = value; }

        public RecurenceOptions RecurenceOptions { get; set; }

        public string Cycle { get => Data.Cycle; set => Data.Cycle = value; }
    }
}
