/*
 * Entity describing a resource type, with an implicit conversion to a DTO that keeps only the ID
 * and maps ResourceTypeName to Name. The constructor starts both navigation sets empty. Flags such
 * as Deleted, SystemType and ExcludedFromInventory, and the color and icon, stay on the entity,
 * and the conversion drops them, so they are absent from the DTO.
 */
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using System;
using System.Collections.Generic;

namespace Bravinex.AssetInventoryDataAccess.Database
{
    public class ResourceType
    {
        public static implicit operator ResourceTypeDTO(ResourceType r)
        {
            return new ResourceTypeDTO { ID = r.ResourceType_id, Name = r.ResourceTypeName };
        }

        public ResourceType()
        {
            this.PhysicalInventorySheetItems = new HashSet<PhysicalInventorySheetItem>();
            this.Resources = new HashSet<Resource>();
        }

        public int ResourceType_id { get; set; }
        public string ResourceTypeName { get; set; }
        public Nullable<int> Color { get; set; }
        public bool SystemType { get; set; }
        public byte[] Icon { get; set; }
        public bool NetworkType { get; set; }
        public bool Deleted { get; set; }
        public string CreatedBy { get; set; }
        public bool RelationshipType { get; set; }
        public bool ExcludedFromInventory { get; set; }

        public virtual ICollection<PhysicalInventorySheetItem> PhysicalInventorySheetItems { get; set; }
        public virtual ICollection<Resource> Resources { get; set; }
    }
}
