namespace Bravinex.Communicator.Common.DBEntities
{
    #region using statements
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Bravinex.Communicator.Shared.Abstract;
    #endregion

    /// <summary>
    /// The rule a series of appointments was generated from: the recurrence as text, the period
    /// it runs in and the time of day of each occurrence. The column names are those the cycle
    /// table was created with.
    /// </summary>
    public class EFAppointmentCycle : ICreationTimestamp, IModificationTimestamp
    {
        public EFAppointmentCycle()
        {
            Participants = new List<EFAppointmentParticipant>();
        }

        /// <summary>
        /// Identificator.
        /// </summary>
        [Key]
        public int Id { get; set; }

        [Column("CreatedDate")]
        public DateTime CreatedOnDate { get; set; }

        [Column("ModifiedDate")]
        public DateTime? UpdatedOnDate { get; set; }

        /// <summary>
        /// The recurrence options in their text form.
        /// </summary>
        [Column("Description")]
        [MaxLength(4000)]
        public string Cycle { get; set; }

        [Column("FirstAppointmentDate")]
        public DateTime InclusiveStart { get; set; }

        [Column("LastAppointmentDate")]
        public DateTime ExclusiveEnd { get; set; }

        public DateTime EventStartDate { get; set; }

        public DateTime EventEndDate { get; set; }

        #region References
        [ForeignKey(nameof(Calendar))]
        public int CalendarId { get; set; }

        public virtual EFCalendar Calendar { get; set; }

        [ForeignKey(nameof(Author))]
        public string AuthorId { get; set; }

        public virtual EFUser Author { get; set; }

        public virtual ICollection<EFAppointmentParticipant> Participants { get; set; }
        #endregion
    }
}
