/*
 * Entity for a kind of physical inventory. Its implicit conversion to a DTO keeps only the ID and
 * the name, and the constructor starts the set of related inventories empty.
 */
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using System.Collections.Generic;

namespace Bravinex.AssetInventoryDataAccess.Database
{
    public class PhysicalInventoryType
    {
        public static implicit operator PhysicalInventoryTypeDTO(PhysicalInventoryType t)
        {
            return new PhysicalInventoryTypeDTO() { ID = t.PhysicalInventoryType_id, Name = t.Name };
        }

        public PhysicalInventoryType()
        {
            this.PhysicalInventories = new HashSet<PhysicalInventory>();
        }

        public int PhysicalInventoryType_id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<PhysicalInventory> PhysicalInventories { get; set; }
    }
}
