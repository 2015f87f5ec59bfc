using Bravinex.Communicator.Common.DTO;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Model
{
    /// <summary>
    /// An organisational unit as the client shows it: the server's unit plus its child units, so
    /// the units can be walked as a tree.
    /// </summary>
    public class ExtendedOU : OrganizationalUnit
    {
        /// <summary>
        /// Copies the unit's fields; the child list starts empty and is filled by whoever builds
        /// the tree (UserService).
        /// </summary>
        public ExtendedOU(OrganizationalUnit unit)
        {
            this.Id = unit.Id;
            this.Name = unit.Name;
            this.IsCustom = unit.IsCustom;
            this.ParentId = unit.ParentId;
            this.Childs = new List<ExtendedOU>();
        }

        /// <summary>
        /// The units directly below this one.
        /// </summary>
        public List<ExtendedOU> Childs { get; private set; }

        /// <summary>
        /// The path from the top unit down to the given one, both included: for IT inside Company
        /// it is [Company, IT]. Parents are looked up in ous by ParentId; the walk stops at a unit
        /// whose parent is not in the list, or at a unit met twice.
        /// </summary>
        public static List<ExtendedOU> GetOUStack(ExtendedOU ou, IEnumerable<ExtendedOU> ous)
        {
            var stack = new List<ExtendedOU>();
            var current = ou;
            while (current != null && !stack.Contains(current))
            {
                stack.Insert(0, current);
                current = current.ParentId.HasValue ? ous.FirstOrDefault((o) => o.Id == current.ParentId) : null;
            }

            return stack;
        }
    }
}
