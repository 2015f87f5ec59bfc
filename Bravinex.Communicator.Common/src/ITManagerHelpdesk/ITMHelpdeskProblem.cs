/*
 * Maps a HELPDESK_PROBLEM row through LINQ to SQL, storing timestamps as text and exposing them as
 * DateTime through unmapped read-only properties. The parameterized constructor prepares a new
 * ticket for insert: it stamps both times, resets the czas_ counters, records the engineer as
 * author and IT owner, and sets the initial status and priority.
 */
using System;
using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Common.ITManagerHelpdesk
{
    [Table(Name = "HELPDESK_PROBLEM")]
    public class ITMHelpdeskProblem
    {
        public ITMHelpdeskProblem()
        {
        }

        public ITMHelpdeskProblem(int engineerId, int problematicUserId, int categoryId)
        {
            var now = DateTime.Now;

            // Uses local time, not UTC; yyy pads the year to at least three digits, so a
            // four-digit year prints unchanged, and HH gives a 24-hour clock.
            this.CreatedAt = this.UpdatedAt = now.ToString("yyy-MM-dd HH:mm:ss");
            // Zeroes all thirteen czas_ counters, including the three SLA ones that the next line
            // overrides.
            this.czas_et = this.czas_ew = this.czas_nt = this.czas_nw = this.czas_rt = this.czas_rw = this.czas_sla_e = this.czas_sla_n = this.czas_sla_r = this.czas_st = this.czas_sw = this.czas_wt = this.czas_ww = 0;
            // 0 < -1 is false, so the three SLA counters end as -1; this must run after the line
            // above, or they would stay 0.
            this.czas_sla_e = this.czas_sla_n = this.czas_sla_r = (0 < -1) ? 0 : -1;
            this.problem_key = null;

            this.AuthorId = engineerId;
            this.UserId = problematicUserId;
            this.ItId = engineerId;
            this.CategoryId = categoryId;
            // Stores the fixed text ticket in the discr column that Description maps to.
            this.Description = "ticket";
            // New tickets start with status and priority both set to 1.
            this.StatusId = 1;
            this.PriorityId = 1;
        }
        [Column(Name = "created_at")]
        public string CreatedAt { get; set; }

        /// <summary>
        /// Not mapped; parses CreatedAt with the current culture on every read and throws if the
        /// text is null or not a valid date.
        /// </summary>
        public DateTime Created
        {
            get
            {
                return DateTime.Parse(this.CreatedAt);
            }
        }


        [Column(Name = "updated_at")]
        public string UpdatedAt { get; set; }

        /// <summary>
        /// Parses UpdatedAt the same way Created parses CreatedAt.
        /// </summary>
        public DateTime Updated
        {
            get
            {
                return DateTime.Parse(this.UpdatedAt);
            }

        }

        [Column(Name = "discr")]
        public string Description { get; set; }

        [Column(Name = "src_category_id")]
        public int? SourceCategoryId { get; set; }

        [Column(Name = "trg")]
        public int? trg { get; set; }

        [Column(Name = "approved")]
        public bool? approved { get; set; }

        [Column(Name = "author_id")]
        public int? AuthorId { get; set; }

        [Column(Name = "category_id")]
        public int? CategoryId { get; set; }

        [Column(Name = "czas_et")]
        public int? czas_et { get; set; }

        [Column(Name = "czas_ew")]
        public int? czas_ew { get; set; }

        [Column(Name = "czas_nt")]
        public int? czas_nt { get; set; }

        [Column(Name = "czas_nw")]
        public int? czas_nw { get; set; }

        [Column(Name = "czas_rt")]
        public int? czas_rt { get; set; }

        [Column(Name = "czas_rw")]
        public int? czas_rw { get; set; }

        [Column(Name = "czas_sla_e")]
        public int? czas_sla_e { get; set; }

        [Column(Name = "czas_sla_n")]
        public int? czas_sla_n { get; set; }

        [Column(Name = "czas_sla_r")]
        public int? czas_sla_r { get; set; }

        [Column(Name = "czas_st")]
        public int? czas_st { get; set; }

        [Column(Name = "czas_sw")]
        public int? czas_sw { get; set; }

        [Column(Name = "czas_wt")]
        public int? czas_wt { get; set; }

        [Column(Name = "czas_ww")]
        public int? czas_ww { get; set; }

        /// <summary>
        /// Filled by the database on insert, so a newly constructed problem has Id 0 until it is
        /// submitted.
        /// </summary>
        [Column(Name = "HELPDESK_PROBLEM_ID", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Name = "it_id")]
        public int? ItId { get; set; }

        [Column(Name = "problem_key")]
        public string problem_key { get; set; }


        [Column(Name = "status_id")]
        public int? StatusId { get; set; }

        [Column(Name = "user_grupa_id")]
        public int? user_grupa_id { get; set; }

        [Column(Name = "user_id")]
        public int? UserId { get; set; }

        [Column(Name = "priority_id")]
        public int? PriorityId { get; set; }
    }
}
