namespace Bravinex.Communicator.Common.DBEntities
{
    #region using statements

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Bravinex.Communicator.Shared.Abstract;
    using Bravinex.Communicator.Common.SharedModel;

    #endregion

    /// <summary>
    /// Links one invited user to one appointment and records how that user answered. Creation and
    /// modification stamps come from the timestamp interfaces rather than from the constructors.
    /// </summary>
    public class EFAppointmentParticipant : ICreationTimestamp, IModificationTimestamp
    {
        /// <summary>
        /// Empty constructor for EFAppointmentParticipant.
        /// </summary>
        public EFAppointmentParticipant()
        {
        }

        /// <summary>
        /// User invited to appointment constructor. Invitation status should be set to waiting when invitation was sent.
        /// _DiscardStatus_ and _CreatedOnDate_ should be updated by `UpdateTimestamps` when save to database, don't need
        /// manual assignment
        /// </summary>
        public EFAppointmentParticipant(string invitedUserId, InvitationStatus invitationStatus)
        {
            // Only the user and the status are set here. AppointmentId and DiscardStatus keep
            // their defaults until the record is attached to an appointment.
            InvitedUserId = invitedUserId;
            InvitationStatus = invitationStatus;
        }

        /// <summary>
        /// Identificator.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Date the relation between user and appointment was first created.
        /// </summary>
        public DateTime CreatedOnDate { get; set; }

        /// <summary>
        /// Last modification date. (date of accepting or denying appointment) .
        /// </summary>
        public DateTime? UpdatedOnDate { get; set; }

        /// <summary>
        /// Status of invitation: Accepted, Denied, Waiting.
        /// </summary>
        public InvitationStatus InvitationStatus { get; set; }

        /// <summary>
        /// Discard status of the invitation: Not Discarded, Discarded.
        /// </summary>
        public DiscardStatus DiscardStatus { get; set; }

        #region References

        /// <summary>
        /// FK. User invited to appointment.
        /// </summary>
        [ForeignKey(nameof(InvitedUser))]
        public string InvitedUserId { get; set; }

        /// <summary>
        /// The invited user.
        /// </summary>
        public virtual EFUser InvitedUser { get; set; }

        /// <summary>
        /// FK. Appointment the user has been invited.
        /// </summary>
        [ForeignKey(nameof(Appointment))]
        public int AppointmentId { get; set; }

        /// <summary>
        /// Appointment user has been invited to.
        /// </summary>
        public virtual EFAppointment Appointment { get; set; }

        #endregion
    }
}
