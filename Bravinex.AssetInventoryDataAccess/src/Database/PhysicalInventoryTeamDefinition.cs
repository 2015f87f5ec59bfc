/*
 * Entity for an inventory team that converts implicitly to a DTO holding its ID, its name and its
 * assigned resources as workers. Each Resource becomes a WorkerDTO through an implicit conversion
 * from Resource.
 */
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using System.Collections.Generic;

namespace Bravinex.AssetInventoryDataAccess.Database
{
    public class PhysicalInventoryTeamDefinition
    {
        public static implicit operator PhysicalInventoryTeamDefinitionDTO(PhysicalInventoryTeamDefinition t)
        {
            var d = new PhysicalInventoryTeamDefinitionDTO();
            d.ID = t.PhysicalInventoryTeamDefinition_id;
            d.Name = t.Name;
            d.Workers = new List<WorkerDTO>();
            // Every assigned resource is added, with no filter on resource type.
            foreach (var resource in t.Resources)
            {
                d.Workers.Add(resource);
            }
            return d;
        }

        /// <summary>
        /// Both sets start empty, so the DTO conversion can iterate Resources on a new instance.
        /// </summary>
        public PhysicalInventoryTeamDefinition()
        {
            this.PhysicalInventorySheetHeaders = new HashSet<PhysicalInventorySheetHeader>();
            this.Resources = new HashSet<Resource>();
        }

        public int PhysicalInventoryTeamDefinition_id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<PhysicalInventorySheetHeader> PhysicalInventorySheetHeaders { get; set; }
        public virtual ICollection<Resource> Resources { get; set; }
    }
}
