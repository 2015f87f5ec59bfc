/*
 * Entity for one inventory run, with a start, an optional end and a type; a null InventoryEnd
 * marks it as open for the repository and the importer. The implicit operator builds an entity
 * from a PhysicalInventoryDTO whose dates are strings.
 */
namespace Bravinex.AssetInventoryDataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using Bravinex.AssetInventoryDataAccess.DTO_Objects;

    public class PhysicalInventory
    {
        /// <summary>
        /// Empty date strings are skipped, leaving InventoryStart at default(DateTime) and
        /// InventoryEnd null. A non-empty string that TryParse rejects is still assigned as
        /// DateTime.MinValue, because TryParse sets dt to that value on failure.
        /// </summary>
        public static implicit operator PhysicalInventory(PhysicalInventoryDTO i)
        {
            PhysicalInventory physinv = new PhysicalInventory();
            physinv.PhysicalInventory_id = i.ID;
            physinv.InventoryName = i.InventoryName;
            physinv.InventoryMethod = i.InventoryMethod;

            DateTime dt;
            if (!string.IsNullOrEmpty(i.InventoryStart))
            {
                DateTime.TryParse(i.InventoryStart, out dt);
                physinv.InventoryStart = dt;
            }
            if (!string.IsNullOrEmpty(i.InventoryEnd))
            {
                DateTime.TryParse(i.InventoryEnd, out dt);
                physinv.InventoryEnd = dt;
            }
            physinv.OrganizationName = i.OrganizationName;
            physinv.PhysicalInventoryTypeID = i.InventoryTypeID;
            return physinv;
        }

        /// <summary>
        /// Both navigation sets are created empty so a new inventory can take sheets and resources
        /// right away.
        /// </summary>
        public PhysicalInventory()
        {
            this.PhysicalInventorySheetHeaders = new HashSet<PhysicalInventorySheetHeader>();
            this.Resources = new HashSet<Resource>();
        }

        public int PhysicalInventory_id { get; set; }
        public string InventoryName { get; set; }
        public string InventoryMethod { get; set; }
        public DateTime InventoryStart { get; set; }
        public Nullable<DateTime> InventoryEnd { get; set; }
        public string OrganizationName { get; set; }
        public Nullable<int> PhysicalInventoryTypeID { get; set; }

        public virtual PhysicalInventoryType PhysicalInventoryType { get; set; }
        public virtual ICollection<PhysicalInventorySheetHeader> PhysicalInventorySheetHeaders { get; set; }
        public virtual ICollection<Resource> Resources { get; set; }
    }
}
