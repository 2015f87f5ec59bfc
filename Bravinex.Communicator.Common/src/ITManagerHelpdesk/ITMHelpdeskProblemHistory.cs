/*
 * Maps a HELPDESK_HISTORY row: one text entry tied to a problem by ProblemId and to its author by
 * UserId, with timestamps stored as text.
 */
namespace Bravinex.Communicator.Common.ITManagerHelpdesk
{
    using System;
    using System.Data.Linq.Mapping;

    [Table(Name = "HELPDESK_HISTORY")]
    public class ITMHelpdeskProblemHistory
    {
        public ITMHelpdeskProblemHistory() { }

        public ITMHelpdeskProblemHistory(int problemId, string entry, int authorId, bool firstEntry = false)
        {
            var now = DateTime.Now;

            // Uses the same local-time text format as ITMHelpdeskProblem, so created and updated
            // are equal when the entry is built.
            this.CreatedAt = this.UpdatedAt = now.ToString("yyy-MM-dd HH:mm:ss");
            this.ProblemId = problemId;
            // The author id goes into UserId; this constructor leaves IsPublic null.
            this.UserId = authorId;
            this.Entry = entry;
            // first_entry becomes 'T' only for a first entry; otherwise it stays null rather than
            // holding any false marker.
            if (firstEntry)
            {
                this.first_entry = 'T';
            }
        }

        [Column(Name = "created_at")]
        public string CreatedAt { get; set; }

        [Column(Name = "entry")]
        public string Entry { get; set; }

        [Column(Name = "first_entry")]
        public char? first_entry { get; set; }

        [Column(Name = "HELPDESK_HISTORY_ID", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Name = "is_public")]
        public int? IsPublic { get; set; }

        [Column(Name = "problem_id")]
        public int? ProblemId { get; set; }

        [Column(Name = "updated_at")]
        public string UpdatedAt { get; set; }

        [Column(Name = "user_id")]
        public int? UserId { get; set; }
    }
}
