/*
 * Entity for an inventory sheet header, with an implicit conversion that builds it from a header
 * DTO. The conversion copies the scalar fields, parses the start and end date strings, and
 * converts each DTO item through PhysicalInventorySheetItem's own implicit operator. Number
 * derives an integer from the backslash-separated sheet name.
 */
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using System;
using System.Collections.Generic;

namespace Bravinex.AssetInventoryDataAccess.Database
{
    public class PhysicalInventorySheetHeader
    {
        public static implicit operator PhysicalInventorySheetHeader(PhysicalInventorySheetHeaderDTO h)
        {
            PhysicalInventorySheetHeader sheet = new PhysicalInventorySheetHeader();
            sheet.PhysicalInventorySheetHeader_id = h.ID;
            sheet.SheetName = h.SheetName;
            sheet.LocalizationUnitID = h.LocalizationUnitID;
            // A zero team ID is read as no team, so the nullable key stays null.
            if (h.TeamDefinitionID != 0) sheet.PhysicalInventoryTeamDefinitionID = h.TeamDefinitionID;
            sheet.WorkerID = h.WorkerID;
            DateTime created;
            if (!String.IsNullOrEmpty(h.InventoryStart))
            {
                // If the string does not parse, TryParse leaves created as DateTime.MinValue, and
                // that value is stored.
                DateTime.TryParse(h.InventoryStart, out created);
                sheet.InventoryStart = created;
            }
            if (!String.IsNullOrEmpty(h.InventoryEnd))
            {
                DateTime.TryParse(h.InventoryEnd, out created);
                sheet.InventoryEnd = created;
            }
            // Each Add converts the item implicitly; the target set exists because the constructor
            // has already created it.
            foreach (PhysicalInventorySheetItemDTO item in h.SheetItems)
            {
                sheet.PhysicalInventorySheetItems.Add(item);
            }
            return sheet;
        }

        public int Number
        {
            get
            {
                // Takes the third backslash-separated segment, so "A\B\7" gives 7; fewer than
                // three segments or a non-numeric segment throws.
                if (string.IsNullOrEmpty(SheetName)) return 0;
                else return Convert.ToInt32(SheetName.Split('\\')[2]);
            }
        }

        /// <summary>
        /// The item set starts empty so the conversion can add to it without a null check.
        /// </summary>
        public PhysicalInventorySheetHeader()
        {
            this.PhysicalInventorySheetItems = new HashSet<PhysicalInventorySheetItem>();
        }

        public int PhysicalInventorySheetHeader_id { get; set; }
        public string SheetName { get; set; }
        public Nullable<System.DateTime> InventoryStart { get; set; }
        public Nullable<System.DateTime> InventoryEnd { get; set; }
        public int LocalizationUnitID { get; set; }
        public int PhysicalInventoryID { get; set; }
        public Nullable<int> PhysicalInventoryTeamDefinitionID { get; set; }
        public Nullable<int> WorkerID { get; set; }

        public virtual PhysicalInventory PhysicalInventory { get; set; }
        public virtual GRUPY GRUPY { get; set; }
        public virtual PhysicalInventoryTeamDefinition PhysicalInventoryTeamDefinition { get; set; }
        public virtual Resource Resource { get; set; }
        public virtual ICollection<PhysicalInventorySheetItem> PhysicalInventorySheetItems { get; set; }
    }
}
