/*
 * Forwards helpdesk requests to the server through ServiceClient and gives each category its full
 * path name.
 */
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.ITManagerHelpdesk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravinex.Communicator.Common;

namespace Bravinex.Communicator.Infrastructure.Service
{
    public class HelpdeskService
    {
        private ServiceClient client;

        public HelpdeskService(ServiceClient client)
        {
            this.client = client;
        }

        public async Task CreateProblemAsync(string engineerId, string problematicUserId, int categoryId, string topic, string entry)
        {
            // Guid.Parse throws on a null or non-GUID id before any server call is made.
            await client.CallAsync(c => c.CreateHelpdeskProblem(Guid.Parse(engineerId), Guid.Parse(problematicUserId), categoryId, topic, entry));
        }

        public async Task<List<ITMHelpdeskCategory>> GetCategoriesAsync()
        {
            var categories = await client.CallAsync(s => s.GetHelpdeskCategories());

            foreach (var c in categories)
            {
                var parent = c.ParentId;
                string name = c.Name;

                // Walks up the parents at most 10 times, which bounds the loop even if parents
                // refer to each other in a circle. For example, "Printers" under "Hardware"
                // becomes "Hardware/Printers". An unknown parent id ends the walk.
                for (int i = 10; parent != null && i > 0; i--)
                {
                    var p = categories.FirstOrDefault(cat => cat.Id == parent.Value);
                    parent = p?.ParentId;
                    if (p != null)
                        name = name.Insert(0, p.Name + "/");
                }

                c.FullName = name;
            }

            // Sorting by full path places each child right after its parent.
            return categories.OrderBy(c => c.FullName).ToList();
        }
    }
}
