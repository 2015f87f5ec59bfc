using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO.Calendars
{
    /// <summary>
    /// An appointment with its participants. Cycle travels only from the client, when a new
    /// appointment should repeat.
    /// </summary>
    [DataContract]
    public class AppointmentDTO
    {
        public AppointmentDTO()
        {
            Participants = new List<AppointmentParticipantDTO>();
        }

        public AppointmentDTO(EFAppointment appointment)
        {
            Id = appointment.Id;
            AuthorId = appointment.AuthorId;
            CalendarId = appointment.CalendarId;
            CycleId = appointment.CycleId;
            IndexInCycle = appointment.IndexInCycle;
            Subject = appointment.Subject;
            Description = appointment.Description;
            Location = appointment.Location;
            StartDate = appointment.StartDate;
            EndDate = appointment.EndDate;
            Status = appointment.Status;
            CreatedOnDate = appointment.CreatedOnDate;
            UpdatedOnDate = appointment.UpdatedOnDate;
            Participants = appointment.Participants?.Select(p => new AppointmentParticipantDTO(p)).ToList()
                ?? new List<AppointmentParticipantDTO>();
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string AuthorId { get; set; }

        [DataMember]
        public int CalendarId { get; set; }

        [DataMember]
        public int? CycleId { get; set; }

        [DataMember]
        public int IndexInCycle { get; set; }

        [DataMember]
        public AppointmentCycleDTO Cycle { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Location { get; set; }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }

        [DataMember]
        public AppointmentStatus Status { get; set; }

        [DataMember]
        public DateTime CreatedOnDate { get; set; }

        [DataMember]
        public DateTime? UpdatedOnDate { get; set; }

        [DataMember]
        public List<AppointmentParticipantDTO> Participants { get; set; }
    }
}
