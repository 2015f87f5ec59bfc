/*
 * Entity for one line of an inventory sheet, built from an item DTO by an implicit conversion that
 * the header conversion applies to each of its items. Empty strings and zero IDs in the DTO leave
 * the matching entity properties null.
 */
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using System;

namespace Bravinex.AssetInventoryDataAccess.Database
{
    public class PhysicalInventorySheetItem
    {
        public static implicit operator PhysicalInventorySheetItem(PhysicalInventorySheetItemDTO item)
        {
            PhysicalInventorySheetItem data = new PhysicalInventorySheetItem();
            data.PhysicalInventorySheetItem_id = item.ID;
            if (!String.IsNullOrEmpty(item.ResourceName)) data.ResourceName = item.ResourceName;
            if (!String.IsNullOrEmpty(item.ResourceInventoryNo)) data.ResourceInventoryNo = item.ResourceInventoryNo;
            // Zero means absent, so the nullable keys stay null rather than pointing at ID 0.
            if (item.ResourceID != 0) data.ResourceID = item.ResourceID;
            if (item.ResourceTypeID != 0) data.ResourceTypeID = item.ResourceTypeID;
            if (item.ResourceLocalizationUnitID != 0) data.ResourceLocalizationUnitID = item.ResourceLocalizationUnitID;
            return data;
        }

        public int PhysicalInventorySheetItem_id { get; set; }
        public string ResourceName { get; set; }
        public string ResourceInventoryNo { get; set; }
        public Nullable<int> ResourceID { get; set; }
        public Nullable<int> ResourceTypeID { get; set; }
        public Nullable<int> ResourceLocalizationUnitID { get; set; }
        /// <summary>
        /// The conversion does not set this, so it is 0 on a freshly converted item.
        /// </summary>
        public int PhysicalInventorySheetHeaderID { get; set; }

        public virtual PhysicalInventorySheetHeader PhysicalInventorySheetHeader { get; set; }
        public virtual GRUPY GRUPY { get; set; }
        public virtual Resource Resource { get; set; }
        public virtual ResourceType ResourceType { get; set; }
    }
}
