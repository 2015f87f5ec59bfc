using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO.Calendars
{
    /// <summary>
    /// The period appointments are asked for; both bounds are inclusive.
    /// </summary>
    [DataContract]
    public class CalendarFilterDTO
    {
        public CalendarFilterDTO()
        {
        }

        public CalendarFilterDTO(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        [DataMember]
        public DateTime From { get; set; }

        [DataMember]
        public DateTime To { get; set; }
    }
}
