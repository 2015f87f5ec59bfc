using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO.Calendars
{
    /// <summary>
    /// One invited user of an appointment and how that user answered.
    /// </summary>
    [DataContract]
    public class AppointmentParticipantDTO
    {
        public AppointmentParticipantDTO()
        {
        }

        public AppointmentParticipantDTO(EFAppointmentParticipant participant)
        {
            Id = participant.Id;
            AppointmentId = participant.AppointmentId;
            InvitedUserId = participant.InvitedUserId;
            InvitationStatus = participant.InvitationStatus;
            DiscardStatus = participant.DiscardStatus;
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int AppointmentId { get; set; }

        [DataMember]
        public string InvitedUserId { get; set; }

        [DataMember]
        public InvitationStatus InvitationStatus { get; set; }

        [DataMember]
        public DiscardStatus DiscardStatus { get; set; }
    }
}
