using System;
using System.Collections.Generic;
using System.Linq;
using Bravinex.Communicator.Common.ITManagerHelpdesk;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// Writes helpdesk tickets and their history into ITManager's database and reads its helpdesk
    /// categories, through an ITMContext of its own.
    /// </summary>
    public class ITMHeldeskRepository : IDisposable
    {
        /// <summary>
        /// How many ancestors GetCategories puts before a category's name at most, so that a cycle
        /// of parent ids cannot loop forever (the client's HelpdeskService stops at the same depth).
        /// </summary>
        private const int MaxAncestors = 10;

        private readonly ITMContext context;

        /// <summary>
        /// The connection string is ITMUserAcquirerParameters.ToConnectionString()'s.
        /// </summary>
        public ITMHeldeskRepository(string connectionString)
        {
            this.context = new ITMContext(connectionString);
        }

        public void Dispose()
        {
            this.context.Dispose();
        }

        /// <summary>
        /// Inserts the ticket at once; afterwards its Id holds the key the database gave it.
        /// </summary>
        public void CreateProblem(ITMHelpdeskProblem problem)
        {
            this.context.Problems.InsertOnSubmit(problem);
            this.context.SubmitChanges();
        }

        /// <summary>
        /// Inserts the history entry at once; afterwards its Id holds the key the database gave it.
        /// </summary>
        public void CreateHistoryEntry(ITMHelpdeskProblemHistory entry)
        {
            this.context.ProblemsHistory.InsertOnSubmit(entry);
            this.context.SubmitChanges();
        }

        /// <summary>
        /// Every category, ordered by FullName: the names of its ancestors and its own joined with
        /// "/" from the root down, e.g. "Hardware/Printers/Jams". A missing parent ends the path
        /// quietly.
        /// </summary>
        public List<ITMHelpdeskCategory> GetCategories()
        {
            var categories = this.context.HelpdeskCategories.ToList();
            var byId = new Dictionary<int, ITMHelpdeskCategory>();
            foreach (var category in categories)
            {
                byId[category.Id] = category;
            }

            foreach (var category in categories)
            {
                var names = new List<string> { category.Name };
                var parentId = category.ParentId;
                ITMHelpdeskCategory parent;
                for (var i = 0; i < MaxAncestors && parentId != null && byId.TryGetValue(parentId.Value, out parent); i++)
                {
                    names.Add(parent.Name);
                    parentId = parent.ParentId;
                }

                names.Reverse();
                category.FullName = string.Join("/", names);
            }

            return categories.OrderBy(c => c.FullName, StringComparer.CurrentCulture).ToList();
        }
    }
}
