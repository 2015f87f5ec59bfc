/*
 * Converts a stored resource row into the transfer objects the data layer sends out, and adds
 * display helpers for its purchase value. The ResourceDTO conversion copies scalar columns and
 * assigns ResourceType and GRUPY1 to the DTO's typed fields. It builds the assigned-worker text in
 * two steps: GetRelationTypeIDToWorkerBasedOn picks which relation type links this kind of
 * resource to workers, then GetAssignedWorkers collects the targets of matching relations in
 * ResourceRelations. The conversion therefore needs ResourceType, GRUPY1 and ResourceRelations,
 * with each relation's Resource1, loaded before it runs. Nothing is cached between calls, so each
 * conversion reads the navigation properties afresh.
 */
using Bravinex.AssetInventoryDataAccess.DTO_Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.AssetInventoryDataAccess.Database
{
    /// <summary>
    /// Stored asset or staff member. The same table holds every kind, which is told apart by
    /// ResourceType_id.
    /// </summary>
    public class Resource
    {
        /// <summary>
        /// Builds the asset transfer object. AssignedWorkers joins the names of the linked workers
        /// with commas, for example "Smith,Jones", and is an empty string when none are linked.
        /// </summary>
        public static implicit operator ResourceDTO(Resource r)
        {
            // The receiver r must not be null, because the first member read dereferences it and
            // throws NullReferenceException.
            ResourceDTO dto = new ResourceDTO
            {
                ID = r.Resource_id,
                InventoryNo = r.InventoryNo,
                FinancialInventoryNo = r.FinancialInventoryNo,
                Name = r.Name,
                Description = r.Description,
                Vendor = r.Vendor,
                Distributor = r.Distributor,
                Model = r.Model,
                SerialNo = r.SerialNo,
                PartNo = r.PartNo,
                PurchaseInvoiceNo = r.PurchaseInvoiceNo,
                PurchaseDate = r.PurchaseDate.HasValue ? r.PurchaseDate.ToString() : null,
                PurchaseGrossValue = r.PurchaseGrossValue,
                AssignedWorkers = string.Join(",", GetAssignedWorkers(r).Select(x => x.Name))
            };
            // Goes through the type's implicit conversion. ResourceType must be loaded.
            dto.ResourceType = r.ResourceType;
            // When no unit is linked, an empty unit object is sent instead of null.
            if (r.GRUPY1 != null) dto.LocalizationUnit = r.GRUPY1;
            else dto.LocalizationUnit = new LocalizationUnitDTO();
            return dto;
        }

        /// <summary>
        /// Sends the asset as a worker with only its ID, its name and the two name fields.
        /// </summary>
        public static implicit operator WorkerDTO(Resource r)
        {
            // Nothing here checks the resource's type, so converting a non-worker resource gives a
            // WorkerDTO whose FirstName and LastName are whatever those columns hold, possibly
            // null.
            return new WorkerDTO { ID = r.Resource_id, Name = r.Name, FirstName = r.UserFirstName, LastName = r.UserLastName };
        }

        /// <summary>
        /// A missing gross value counts as 0, so the display text below always has a number.
        /// </summary>
        public double _PurchaseGrossValue
        {
            get
            {
                if (PurchaseGrossValue.HasValue)
                {
                    return PurchaseGrossValue.Value;
                }
                else
                {
                    return 0.00;
                }
            }
        }

        /// <summary>
        /// Reads through _PurchaseGrossValue, so a null gross value shows as zero, for example
        /// "0.00" in a culture that uses a dot as decimal separator.
        /// </summary>
        public string PurchaseGrossValueDisplay
        {
            get
            {
                // "N" formats with group separators and two decimals for the current culture, for
                // example 1234.5 becomes "1,234.50".
                return _PurchaseGrossValue.ToString("N");
            }
        }

        /// <summary>
        /// Follows this asset's outgoing relations of the kind that points to workers, and returns
        /// the linked resource of each. Needs ResourceRelations and Resource1 loaded on every
        /// relation.
        /// </summary>
        private static List<WorkerDTO> GetAssignedWorkers(Resource r)
        {
            List<WorkerDTO> workers = new List<WorkerDTO>();
            // The relation type comes from the ResourceType_id column, not the ResourceType
            // navigation, so this step works even when that navigation is not loaded.
            int relationTypeID = GetRelationTypeIDToWorkerBasedOn(r.ResourceType_id);
            // Where is lazy, so the filter runs as the loop below enumerates it. Every relation
            // whose type differs is skipped, and with no match the list stays empty.
            var res = r.ResourceRelations.Where(x => x.RelationType_id == relationTypeID);
            foreach (var relation in res)
            {
                // Adding needs an implicit conversion from the relation's Resource1 to WorkerDTO.
                // When Resource1 is a Resource, this is the operator above, which keeps only the
                // ID and the name fields.
                workers.Add(relation.Resource1);
            }
            return workers;
        }

        /// <summary>
        /// Each asset kind links to its workers with its own relation type. For example, type 2
        /// uses relation 1, and any type not listed uses relation 4.
        /// </summary>
        private static int GetRelationTypeIDToWorkerBasedOn(int resourceTypeID)
        {
            // The checks run in order and each returns at once, so the first matching constant
            // decides. A worker resource uses the worker-to-worker relation, so its assigned
            // workers are the resources it links to with that relation.
            if (resourceTypeID == ConstValues.WORKER_RESOURCE_TYPE_ID) return ConstValues.WORKER_TO_WORKER_RESOURCE_RELATION_TYPE_ID;
            if (resourceTypeID == ConstValues.WORKSTATION_RESOURCE_TYPE_ID) return ConstValues.WORKSTATION_TO_WORKER_RESOURCE_RELATION_TYPE_ID;
            if (resourceTypeID == ConstValues.LICENSE_RESOURCE_TYPE_ID) return ConstValues.LICENSE_TO_WORKER_RESOURCE_RELATION_TYPE_ID;
            // Any type that matches none of the three constants falls through to the generic
            // resource-to-worker relation.
            return ConstValues.RESOURCE_TO_WORKER_RESOURCE_RELATION_TYPE_ID;
        }

        /// <summary>
        /// Starts every collection empty, so adding to one never meets null.
        /// </summary>
        public Resource()
        {
            this.PhysicalInventorySheetHeaders = new HashSet<PhysicalInventorySheetHeader>();
            this.PhysicalInventorySheetItems = new HashSet<PhysicalInventorySheetItem>();
            this.ResourceRelations = new HashSet<ResourceRelation>();
            this.ResourceRelations1 = new HashSet<ResourceRelation>();
            this.Resource1 = new HashSet<Resource>();
            this.PhysicalInventoryTeamDefinitions = new HashSet<PhysicalInventoryTeamDefinition>();
        }

        /// <summary>
        /// Copied into both DTOs as their ID.
        /// </summary>
        public int Resource_id { get; set; }
        /// <summary>
        /// Picks the relation type that GetAssignedWorkers filters on.
        /// </summary>
        public int ResourceType_id { get; set; }
        public int OU_id { get; set; }
        public Nullable<bool> ImportedFromAD { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public Nullable<System.DateTime> UpdatedDate { get; set; }
        public bool Hidden { get; set; }
        public bool Deleted { get; set; }
        public bool Disabled { get; set; }
        public string InventoryNo { get; set; }
        public string FinancialInventoryNo { get; set; }
        /// <summary>
        /// Name feeds both DTOs and, for linked workers, the comma-joined AssignedWorkers text.
        /// </summary>
        public string Name { get; set; }
        public string Description { get; set; }
        public string Localization1 { get; set; }
        public string Localization2 { get; set; }
        public string Localization3 { get; set; }
        public string Vendor { get; set; }
        public string Distributor { get; set; }
        public string SerialNo { get; set; }
        public string PartNo { get; set; }
        public string PurchaseInvoiceNo { get; set; }
        public Nullable<System.DateTime> PurchaseDate { get; set; }
        public Nullable<double> PurchaseNetValue { get; set; }
        public Nullable<double> PurchaseVAT { get; set; }
        /// <summary>
        /// Copied unchanged into ResourceDTO; only the display properties replace null with 0.
        /// </summary>
        public Nullable<double> PurchaseGrossValue { get; set; }
        public string CostCenter { get; set; }
        public string IMEINo { get; set; }
        public string TelephoneNo { get; set; }
        public string NetworkIP { get; set; }
        public string NetworkMAC { get; set; }
        public string Model { get; set; }
        public string Status { get; set; }
        public Nullable<System.DateTime> ManufactureDate { get; set; }
        public string UserNo { get; set; }
        public string UserLogin { get; set; }
        public string UserPassword { get; set; }
        /// <summary>
        /// UserFirstName and UserLastName feed the WorkerDTO conversion; ResourceDTO carries
        /// neither.
        /// </summary>
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserEmail { get; set; }
        public string UserAddressCity { get; set; }
        public string UserAddressPostCode { get; set; }
        public string UserAddressStreet { get; set; }
        public string UserAddressBuilding { get; set; }
        public string UserAddressPlace { get; set; }
        public string UserMobilePhone { get; set; }
        public Nullable<System.DateTime> UserEmploymentDate { get; set; }
        public string UserHeldPosition { get; set; }
        public Nullable<bool> UserMSDN { get; set; }
        public Nullable<int> Agent_id { get; set; }
        public Nullable<int> SoftwareProduct_id { get; set; }
        public Nullable<int> LicenseType_id { get; set; }
        public Nullable<int> LicenseWorkstationQuantity { get; set; }
        public Nullable<int> LicenseUserQuantity { get; set; }
        public Nullable<int> LicenseLimitPerUser { get; set; }
        public Nullable<int> LicenseNetworkQuantity { get; set; }
        public Nullable<int> LicenseUpgradeFrom_id { get; set; }
        public Nullable<bool> LicenseDowngradable { get; set; }
        public Nullable<bool> B01 { get; set; }
        public Nullable<bool> B02 { get; set; }
        public Nullable<bool> B03 { get; set; }
        public Nullable<bool> B04 { get; set; }
        public Nullable<bool> B05 { get; set; }
        public Nullable<bool> B06 { get; set; }
        public Nullable<bool> B07 { get; set; }
        public Nullable<bool> B08 { get; set; }
        public Nullable<bool> B09 { get; set; }
        public Nullable<bool> B10 { get; set; }
        public Nullable<System.DateTime> D01 { get; set; }
        public Nullable<System.DateTime> D02 { get; set; }
        public Nullable<System.DateTime> D03 { get; set; }
        public Nullable<System.DateTime> D04 { get; set; }
        public Nullable<System.DateTime> D05 { get; set; }
        public Nullable<System.DateTime> D06 { get; set; }
        public Nullable<System.DateTime> D07 { get; set; }
        public Nullable<System.DateTime> D08 { get; set; }
        public Nullable<System.DateTime> D09 { get; set; }
        public Nullable<System.DateTime> D10 { get; set; }
        public Nullable<double> F01 { get; set; }
        public Nullable<double> F02 { get; set; }
        public Nullable<double> F03 { get; set; }
        public Nullable<double> F04 { get; set; }
        public Nullable<double> F05 { get; set; }
        public Nullable<double> F06 { get; set; }
        public Nullable<double> F07 { get; set; }
        public Nullable<double> F08 { get; set; }
        public Nullable<double> F09 { get; set; }
        public Nullable<double> F10 { get; set; }
        public Nullable<int> I01 { get; set; }
        public Nullable<int> I02 { get; set; }
        public Nullable<int> I03 { get; set; }
        public Nullable<int> I04 { get; set; }
        public Nullable<int> I05 { get; set; }
        public Nullable<int> I06 { get; set; }
        public Nullable<int> I07 { get; set; }
        public Nullable<int> I08 { get; set; }
        public Nullable<int> I09 { get; set; }
        public Nullable<int> I10 { get; set; }
        public string S01 { get; set; }
        public string S02 { get; set; }
        public string S03 { get; set; }
        public string S04 { get; set; }
        public string S05 { get; set; }
        public string S06 { get; set; }
        public string S07 { get; set; }
        public string S08 { get; set; }
        public string S09 { get; set; }
        public string S10 { get; set; }
        public Nullable<System.DateTime> UserLastLogon { get; set; }
        public Nullable<bool> UserWorkflow { get; set; }
        public Nullable<int> Tag { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public bool Blocked { get; set; }
        public bool UserCategoriesForTicket { get; set; }
        public Nullable<System.DateTime> LicenseExpired { get; set; }
        public Nullable<System.DateTime> NextServiceDate { get; set; }
        public Nullable<System.DateTime> WarrantyExpired { get; set; }
        public Nullable<bool> UserVIP { get; set; }
        public Nullable<int> Company { get; set; }
        public string Sid { get; set; }
        public string Guid { get; set; }
        public bool CreatedByNetwork { get; set; }
        public Nullable<int> DomainController_id { get; set; }
        public Nullable<int> AdSynchroLog_id { get; set; }
        public string UserPager { get; set; }
        public string Size { get; set; }
        public Nullable<bool> VmHost { get; set; }
        public Nullable<System.DateTime> LicenseSoftwareAssurance { get; set; }
        public Nullable<int> PhysicalInventory_id { get; set; }
        public Nullable<int> LocUnit_id { get; set; }
        public Nullable<int> LicUnit_id { get; set; }
        public Nullable<double> IncNetValue { get; set; }
        public Nullable<double> IncGrossValue { get; set; }
        public string AdDistinguishedName { get; set; }
        public byte[] AdThumbnailPhoto { get; set; }
        public string FromScanHash { get; set; }
        public string UserApiKey { get; set; }
        public Nullable<System.DateTime> UserLastLogonHD { get; set; }

        public virtual PhysicalInventory PhysicalInventory { get; set; }
        public virtual ICollection<PhysicalInventorySheetHeader> PhysicalInventorySheetHeaders { get; set; }
        public virtual ICollection<PhysicalInventorySheetItem> PhysicalInventorySheetItems { get; set; }
        public virtual GRUPY GRUPY { get; set; }
        /// <summary>
        /// Of the three GRUPY references, only this one is read here, as the DTO's
        /// LocalizationUnit.
        /// </summary>
        public virtual GRUPY GRUPY1 { get; set; }
        public virtual GRUPY GRUPY2 { get; set; }
        /// <summary>
        /// Only this collection, not ResourceRelations1, is searched for assigned workers.
        /// </summary>
        public virtual ICollection<ResourceRelation> ResourceRelations { get; set; }
        public virtual ICollection<ResourceRelation> ResourceRelations1 { get; set; }
        /// <summary>
        /// Read by the ResourceDTO conversion, while the relation lookup uses ResourceType_id
        /// instead.
        /// </summary>
        public virtual ResourceType ResourceType { get; set; }
        public virtual ICollection<Resource> Resource1 { get; set; }
        public virtual Resource Resource2 { get; set; }
        public virtual ICollection<PhysicalInventoryTeamDefinition> PhysicalInventoryTeamDefinitions { get; set; }
    }
}
