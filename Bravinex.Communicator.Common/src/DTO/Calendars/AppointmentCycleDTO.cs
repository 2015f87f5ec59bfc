using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO.Calendars
{
    /// <summary>
    /// A repeating appointment: the recurrence rule as text, the period it runs in and the time of
    /// day of each occurrence.
    /// </summary>
    [DataContract]
    public class AppointmentCycleDTO
    {
        public AppointmentCycleDTO()
        {
        }

        public AppointmentCycleDTO(EFAppointmentCycle cycle)
        {
            Id = cycle.Id;
            CalendarId = cycle.CalendarId;
            AuthorId = cycle.AuthorId;
            Cycle = cycle.Cycle;
            InclusiveStart = cycle.InclusiveStart;
            ExclusiveEnd = cycle.ExclusiveEnd;
            EventStartDate = cycle.EventStartDate;
            EventEndDate = cycle.EventEndDate;
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int CalendarId { get; set; }

        [DataMember]
        public string AuthorId { get; set; }

        /// <summary>
        /// The recurrence rule in the text form the recurrence options are written to.
        /// </summary>
        [DataMember]
        public string Cycle { get; set; }

        [DataMember]
        public DateTime InclusiveStart { get; set; }

        [DataMember]
        public DateTime ExclusiveEnd { get; set; }

        [DataMember]
        public DateTime EventStartDate { get; set; }

        [DataMember]
        public DateTime EventEndDate { get; set; }
    }
}
