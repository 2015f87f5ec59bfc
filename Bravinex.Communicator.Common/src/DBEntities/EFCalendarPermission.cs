namespace Bravinex.Communicator.Common.DBEntities
{
    #region using statements

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Bravinex.Communicator.Shared.Abstract;

    #endregion

    /// <summary>
    /// Grants one user one permission type over one calendar. A calendar holds one of these per
    /// user it is shared with.
    /// </summary>
    public class EFCalendarPermission : ICreationTimestamp, IModificationTimestamp
    {
        /// <summary>
        /// Empty constructor for EFCalendarPermission.
        /// </summary>
        public EFCalendarPermission()
        {
        }

        /// <summary>
        /// Calendar Permission constructor.
        /// _CreatedOnDate_ should be updated by `UpdateTimestamps` when save to database, don't need
        /// manual assignment
        /// </summary>
        public EFCalendarPermission(string userId, CalendarPermissionType permissionType)
        {
            // CalendarId is left at zero here. The permission has to be added to a calendar or
            // given the id before it is saved.
            UserId = userId;
            Permission = permissionType;
        }

        /// <summary>
        /// Identificator.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Calendar referemce id. Reference to the calendar.
        /// </summary>
        [ForeignKey("Calendar")]
        public int CalendarId { get; set; }

        /// <summary>
        /// The calendar.
        /// </summary>
        public virtual EFCalendar Calendar { get; set; }

        /// <summary>
        /// The timestamp of when the permission was created.
        /// </summary>
        public DateTime CreatedOnDate { get; set; }

        /// <summary>
        /// The timestamp of the moment when the permission was modified.
        /// </summary>
        public DateTime? UpdatedOnDate { get; set; }

        /// <summary>
        /// User Id. The id of the user who may or may not have the right to perform some actions
        /// related to the calendar.
        /// </summary>
        [ForeignKey("User")]
        public string UserId { get; set; }

        /// <summary>
        /// The user.
        /// </summary>
        public virtual EFUser User { get; set; }

        /// <summary>
        /// Specifies the type of permission e.g. Read-Only, ReadWrite
        /// </summary>
        public CalendarPermissionType Permission { get; set; }
    }
}
