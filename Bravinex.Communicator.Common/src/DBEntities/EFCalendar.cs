namespace Bravinex.Communicator.Common.DBEntities
{
    #region using statements

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Collections.Generic;
    using Bravinex.Communicator.Shared.Abstract;

    #endregion

    /// <summary>
    /// A named calendar owned by one user, with per-user permissions and the appointments it
    /// contains.
    /// </summary>
    public class EFCalendar : ICreationTimestamp, IModificationTimestamp
    {
        /// <summary>
        /// Empty constructor for EFCalendar.
        /// </summary>
        public EFCalendar()
        {
            // The collections start empty so callers can add to them straight away without a null
            // check.
            Permissions = new List<EFCalendarPermission>();
            Appointments = new List<EFAppointment>();
        }

        /// <summary>
        /// Calendar constructor.
        /// _CreatedOnDate_ should be updated by `UpdateTimestamps` when save to database, don't need
        /// manual assignment
        /// </summary>
        public EFCalendar(string ownerId, string name)
            : this()
        {
            // This constructor chains to the empty one, so Permissions and Appointments start
            // empty.
            OwnerId = ownerId;
            Name = name;
        }

        /// <summary>
        /// Identificator.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The timestamp of the moment when the calendar was created.
        /// </summary>
        public DateTime CreatedOnDate { get; set; }

        /// <summary>
        /// The timestamp of the moment when the calendar has been last time updated.
        /// </summary>
        public DateTime? UpdatedOnDate { get; set; }

        /// <summary>
        /// The name of the calendar.
        /// </summary>
        [Required]
        public string Name { get; set; }

        #region References

        /// <summary>
        /// Owner Id. FK of User
        /// </summary>
        [ForeignKey(nameof(Owner))]
        public string OwnerId { get; set; }

        /// <summary>
        /// User that created the calendar.
        /// </summary>
        public virtual EFUser Owner { get; set; }

        /// <summary>
        /// List of permissions over this object
        /// </summary>
        public virtual ICollection<EFCalendarPermission> Permissions { get; set; }

        /// <summary>
        /// List of Appointments describes the events in this concrete calendar
        /// </summary>
        public virtual ICollection<EFAppointment> Appointments { get; set; }

        #endregion
    }
}
