namespace Bravinex.Communicator.Common.DBEntities
{
    #region using statements
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using Bravinex.Communicator.Shared.Abstract;
    using Bravinex.Communicator.Common.DTO.Calendars;
    using Bravinex.Communicator.Common.SharedModel;
    #endregion

    /// <summary>
    /// An event in one calendar, with the users invited to it. Appointments generated from a
    /// cycle point to it through CycleId and keep their place in it in IndexInCycle.
    /// </summary>
    public class EFAppointment : ICreationTimestamp, IModificationTimestamp
    {
        /// <summary>
        /// Empty constructor for EFAppointment.
        /// </summary>
        public EFAppointment()
        {
            Participants = new List<EFAppointmentParticipant>();
        }

        /// <summary>
        /// Identificator.
        /// </summary>
        [Key]
        public int Id { get; set; }

        public DateTime CreatedOnDate { get; set; }

        public DateTime? UpdatedOnDate { get; set; }

        public string Subject { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public AppointmentStatus Status { get; set; }

        public int IndexInCycle { get; set; }

        public bool IsRemovedFromCycle { get; set; }

        #region References
        [ForeignKey(nameof(Author))]
        public string AuthorId { get; set; }

        public virtual EFUser Author { get; set; }

        [ForeignKey(nameof(Calendar))]
        public int CalendarId { get; set; }

        public virtual EFCalendar Calendar { get; set; }

        [ForeignKey(nameof(Cycle))]
        public int? CycleId { get; set; }

        public virtual EFAppointmentCycle Cycle { get; set; }

        public virtual ICollection<EFAppointmentParticipant> Participants { get; set; }
        #endregion

        /// <summary>
        /// Copies what the user edits: the calendar, texts, dates and status. The id, author,
        /// cycle and participants stay as they are.
        /// </summary>
        public void AssignFromDTO(AppointmentDTO dto)
        {
            CalendarId = dto.CalendarId;
            Subject = dto.Subject;
            Description = dto.Description;
            Location = dto.Location;
            StartDate = dto.StartDate;
            EndDate = dto.EndDate;
            Status = dto.Status;
        }

        /// <summary>
        /// True when the time or the place changes, which invited users have to answer again.
        /// </summary>
        public bool CurucialDataForParticipationChanged(AppointmentDTO dto)
        {
            return StartDate != dto.StartDate
                || EndDate != dto.EndDate
                || Location != dto.Location;
        }

        public void ResetDiscards()
        {
            foreach (var participant in Participants)
            {
                participant.DiscardStatus = DiscardStatus.Default;
            }
        }

        public void ResetInvitationConfirmationsWhere(Func<EFAppointmentParticipant, bool> predicate)
        {
            foreach (var participant in Participants.Where(predicate))
            {
                participant.InvitationStatus = InvitationStatus.Default;
            }
        }
    }
}
