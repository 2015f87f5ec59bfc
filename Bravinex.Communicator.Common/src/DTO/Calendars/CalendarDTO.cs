using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO.Calendars
{
    /// <summary>
    /// A calendar with the permissions it grants and the appointments loaded with it.
    /// </summary>
    [DataContract]
    public class CalendarDTO
    {
        public CalendarDTO()
        {
            Permisssions = new List<CalendarPermissionDTO>();
            Appointments = new List<AppointmentDTO>();
        }

        public CalendarDTO(EFCalendar calendar)
        {
            Id = calendar.Id;
            Name = calendar.Name;
            OwnerId = calendar.OwnerId;
            CreatedOnDate = calendar.CreatedOnDate;
            UpdatedOnDate = calendar.UpdatedOnDate;
            Permisssions = calendar.Permissions?.Select(p => new CalendarPermissionDTO(p)).ToList()
                ?? new List<CalendarPermissionDTO>();
            Appointments = calendar.Appointments?.Select(a => new AppointmentDTO(a)).ToList()
                ?? new List<AppointmentDTO>();
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string OwnerId { get; set; }

        [DataMember]
        public DateTime CreatedOnDate { get; set; }

        [DataMember]
        public DateTime? UpdatedOnDate { get; set; }

        [DataMember]
        public List<CalendarPermissionDTO> Permisssions { get; set; }

        [DataMember]
        public List<AppointmentDTO> Appointments { get; set; }
    }
}
