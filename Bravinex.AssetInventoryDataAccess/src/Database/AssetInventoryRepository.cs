/*
 * Reads and writes asset-inventory data through the AssetInventoryEntities context.
 * AssetInventoryRepository opens a new short-lived context for each call, using the connection
 * string held by the instance. Its FILL methods convert entities to DTOs through explicit casts.
 * The remaining methods return entities, open or close inventories, manage team membership and run
 * reports. Sheet import goes from AddInventorySheets to AssetInventorySheetsImporter, which shares
 * that call's context. OpenNewInventory calls CloseLastOpenInventory and
 * UpdateInventoryIDForNotExludedResources, and each of those opens a separate context.
 */
namespace Bravinex.AssetInventoryDataAccess.Database
{
    using System.Data.Entity;
    using System;
    using Bravinex.AssetInventoryDataAccess.DTO_Objects;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    public class AssetInventoryRepository
    {
        /// <summary>
        /// Every method reads this through the ConnectionString property when it creates its
        /// context, so a new value applies only to later calls.
        /// </summary>
        private string connectionString = string.Empty;

        #region CONSTRUCTOR
        public AssetInventoryRepository(string connectionString)
        {
            this.connectionString = connectionString;
        }
        #endregion CONSTRUCTOR

        #region RESOURCE
        /// <summary>
        /// Calls GetResourceDTOByInventoryNo and rethrows any exception, so callers see the same
        /// failures as the direct call.
        /// </summary>
        public ResourceDTO TryGetResourceDTOByInventoryNo(string value)
        {
            try
            {
                return GetResourceDTOByInventoryNo(value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Finds a resource by exact inventory number; when nothing matches it returns an empty
        /// ResourceDTO instead of null, so callers must test the DTO's contents rather than check
        /// for null.
        /// </summary>
        public ResourceDTO GetResourceDTOByInventoryNo(string value)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                Resource resource = dbContext.Resources.Where(x => x.InventoryNo == value).FirstOrDefault();
                if (resource != null)
                    return (ResourceDTO)resource;

                return new ResourceDTO();
            }
        }
        #endregion RESOURCE

        #region FILL 
        /// <summary>
        /// resources;resource types; localization; team defs; worker list; inventory type
        /// </summary>
        public List<ResourceDTO> TryGetInventoryResourceDTOList()
        {
            try
            {
                return GetInventoryResourceDTOList();
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Loads only resources that are not deleted and whose resource type is not excluded from
        /// inventory. ToList runs the query before the loop, so the conversions happen in memory.
        /// </summary>
        public List<ResourceDTO> GetInventoryResourceDTOList()
        {
            List<ResourceDTO> list = new List<ResourceDTO>();
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                foreach (Resource resource in dbContext.Resources.Where(x => x.ResourceType.ExcludedFromInventory == false && x.Deleted == false).ToList())
                    list.Add((ResourceDTO)resource);

            }
            return list;
        }
        public List<ResourceTypeDTO> TryGetInventoryResourceTypeDTOList()
        {
            try
            {
                return GetInventoryResourceTypeDTOList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Applies the same two filters as the resource list, but to resource types themselves.
        /// </summary>
        public List<ResourceTypeDTO> GetInventoryResourceTypeDTOList()
        {
            List<ResourceTypeDTO> list = new List<ResourceTypeDTO>();
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                foreach (ResourceType resType in dbContext.ResourceTypes.Where(x => x.ExcludedFromInventory == false && x.Deleted == false).ToList())
                    list.Add((ResourceTypeDTO)resType);

            }
            return list;
        }
        public List<LocalizationUnitDTO> TryGetLocalizationUnitDTOList()
        {
            try
            {
                return GetLocalizationUnitDTOList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Selects groups whose TYP is 2, or that have ROOT or UNASSIGNED set to "T"; a group
        /// matching several conditions is still returned once. The query is enumerated directly
        /// inside the using block, so it must finish before the context is disposed.
        /// </summary>
        public List<LocalizationUnitDTO> GetLocalizationUnitDTOList()
        {
            List<LocalizationUnitDTO> list = new List<LocalizationUnitDTO>();
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                // Each GRUPY becomes a LocalizationUnitDTO through its implicit operator, which
                // maps a null PARENT_ID to 0.
                foreach (GRUPY grp in dbContext.GRUPies.Where(x => x.TYP == 2 || x.ROOT == "T" || x.UNASSIGNED == "T"))
                    list.Add((LocalizationUnitDTO)grp);

            }
            return list;
        }
        public List<WorkerDTO> TryGetWorkerDTOList()
        {
            try
            {
                return GetWorkerDTOList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public List<WorkerDTO> GetWorkerDTOList()
        {
            List<WorkerDTO> list = new List<WorkerDTO>();
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                // Workers are resources of the type id ConstValues.WORKER_RESOURCE_TYPE_ID; the
                // Deleted flag is not checked here.
                foreach (Resource worker in dbContext.Resources.Where(x => x.ResourceType_id == ConstValues.WORKER_RESOURCE_TYPE_ID).ToList())
                    list.Add((WorkerDTO)worker);
            }
            return list;
        }
        public List<PhysicalInventoryTeamDefinitionDTO> TryGetTeamDefinitionDTOList()
        {
            try
            {
                return GetTeamDefinitionDTOList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public List<PhysicalInventoryTeamDefinitionDTO> GetTeamDefinitionDTOList()
        {
            List<PhysicalInventoryTeamDefinitionDTO> list = new List<PhysicalInventoryTeamDefinitionDTO>();
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                foreach (PhysicalInventoryTeamDefinition worker in dbContext.PhysicalInventoryTeamDefinitions.ToList())
                    list.Add((PhysicalInventoryTeamDefinitionDTO)worker);
            }
            return list;
        }
       
        public List<PhysicalInventoryTypeDTO> TryGetPhysicalInventoryTypeDTOList()
        {
            try
            {
                return GetPhysicalInventoryTypeDTOList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public List<PhysicalInventoryTypeDTO> GetPhysicalInventoryTypeDTOList()
        {
            List<PhysicalInventoryTypeDTO> list = new List<PhysicalInventoryTypeDTO>();
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                foreach (PhysicalInventoryType inventoryType in dbContext.PhysicalInventoryTypes.ToList())
                    list.Add((PhysicalInventoryTypeDTO)inventoryType);
            }
            return list;
        }
        #endregion FILL

        /// <summary>
        /// The importer gets this call's context, so all its inserts are saved through one context,
        /// which is disposed after Import returns. The result is false only for an empty list.
        /// </summary>
        public bool AddInventorySheets(List<PhysicalInventorySheetHeaderDTO> sheets)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                AssetInventorySheetsImporter sheetsImporter = new AssetInventorySheetsImporter(dbContext);
                return sheetsImporter.Import(sheets);
            }
        }

        /// <summary>
        /// Include loads each inventory's type before the context is disposed, so callers can read
        /// PhysicalInventoryType from the returned entities.
        /// </summary>
        public List<PhysicalInventory> GetAllInventories()
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventories.Include("PhysicalInventoryType").ToList();
            }
        }

        public List<PhysicalInventorySheetHeader> GetAllSheetHeaders()
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventorySheetHeaders.Include("GRUPY").ToList();
            }
        }

        /// <summary>
        /// Eagerly loads the inventory with its type, the group, the resource, and the items with
        /// their resources, for use after the context is gone. Returns null when no header has this
        /// id.
        /// </summary>
        public PhysicalInventorySheetHeader GetSheetHeader(int ID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventorySheetHeaders
                    .Include("PhysicalInventory")
                    .Include("PhysicalInventory.PhysicalInventoryType")
                    .Include("GRUPY")
                    .Include("GRUPY")
                    .Include("Resource")
                    .Include("PhysicalInventorySheetItems")
                    .Include("PhysicalInventorySheetItems.Resource")
                    .Where(x => x.PhysicalInventorySheetHeader_id == ID).FirstOrDefault();
            }
        }

        public List<PhysicalInventorySheetHeader> GetSheetHeadersByInventory(int ID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventorySheetHeaders
                    .Include("GRUPY")
                    .Where(x => x.PhysicalInventoryID == ID).ToList();
            }
        }

        /// <summary>
        /// Sorts the header's items into three buckets by inventory-number prefix. The header's
        /// items must already be loaded, as GetSheetHeader does. All three keys are always present,
        /// even when empty. Prefixes are tested in order PS/UEPS, then ST/UEST; anything else,
        /// including a null or empty number, goes to "IL". Example: "UEPS12" goes to "PS", "ST7"
        /// goes to "ST", "AB1" goes to "IL".
        /// </summary>
        public Dictionary<string, List<PhysicalInventorySheetItem>> GetSheetItemsGroupedByInventoryNoKey(PhysicalInventorySheetHeader h)
        {
            Dictionary<string, List<PhysicalInventorySheetItem>> dictionary = new Dictionary<string, List<PhysicalInventorySheetItem>>();
            dictionary.Add("PS", new List<PhysicalInventorySheetItem>());
            dictionary.Add("ST", new List<PhysicalInventorySheetItem>());
            dictionary.Add("IL", new List<PhysicalInventorySheetItem>());

            foreach(PhysicalInventorySheetItem item in h.PhysicalInventorySheetItems)
            {
                if (string.IsNullOrEmpty(item.ResourceInventoryNo))
                {
                    dictionary["IL"].Add(item);
                }
                else if (item.ResourceInventoryNo.StartsWith("PS") || item.ResourceInventoryNo.StartsWith("UEPS"))
                {
                    dictionary["PS"].Add(item);
                }
                else if (item.ResourceInventoryNo.StartsWith("ST") || item.ResourceInventoryNo.StartsWith("UEST"))
                {
                    dictionary["ST"].Add(item);
                }
                else
                {
                    dictionary["IL"].Add(item);
                }
            }
            return dictionary;
        }

        public List<PhysicalInventoryType> GetAllInventoryTypes()
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventoryTypes.ToList();
            }
        }

        public List<PhysicalInventoryTeamDefinition> GetAllTeamDefinitions()
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventoryTeamDefinitions.ToList();
            }
        }

        public PhysicalInventoryTeamDefinition GetTeamDefinition(int ID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                // Includes the team's Resources so members can be read after the context is
                // disposed; returns null for an unknown id.
                return dbContext.PhysicalInventoryTeamDefinitions.Include("Resources").Where(x=>x.PhysicalInventoryTeamDefinition_id == ID).FirstOrDefault();
            }
        }

        public Resource GetWorker(string login, string password)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                // Matches both the login and the password column exactly against the given
                // strings; returns null when no resource matches.
                return dbContext.Resources.Where(x => x.UserLogin == login && x.UserPassword == password).FirstOrDefault();
            }
        }

        public List<Resource> GetAllWorkers()
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.Resources.Where(x => x.ResourceType_id == ConstValues.WORKER_RESOURCE_TYPE_ID).ToList();
            }
        }

        public string GetAdminPassFromITMConfiguration()
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                // Raw SQL against the configuration table; First throws if the table has no rows.
                return dbContext.Database.SqlQuery<string>("SELECT \"ADMIN_PASS\" FROM dbo.\"KONFIGURACJA\"").First();
            }
        }

        /// <summary>
        /// Runs the stored lacks report through the context's function import and materializes the
        /// rows before disposal; the optional inventoried filter is passed through unchanged.
        /// </summary>
        public List<PhysicalInventoryLacksReport_Result> GetPhysicalInventoryLacksReport(int inventoryID, string location, string subLocation, int? inventoried)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventoryLacksReport(inventoryID, location, subLocation, inventoried).ToList();
            }
        }

        public List<string> GetPhysicalInventoryRoomsNotInventoriedReport(int inventoryID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                return dbContext.PhysicalInventoryRoomsNotInventoriedReport(inventoryID).ToList();
            }
        }
    

        public void AddInventoryType(PhysicalInventoryType type)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                dbContext.PhysicalInventoryTypes.Add(type);
                dbContext.SaveChanges();
            }
        }

        public void OpenNewInventory(int typeID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                // CloseLastOpenInventory uses its own context and saves before the new row is
                // added, so the new inventory is the only open one afterwards, provided at most
                // one was open before.
                CloseLastOpenInventory();
                PhysicalInventory inv = new PhysicalInventory();
                // The name is set to an empty string and the start time to the current local time.
                inv.InventoryName = "";
                inv.InventoryStart = DateTime.Now;
                inv.PhysicalInventoryTypeID = typeID;
                dbContext.PhysicalInventories.Add(inv);
                dbContext.SaveChanges();

                // The id is read after SaveChanges, so any key generated by the store is present;
                // resources are then tagged with it in a separate context.
                UpdateInventoryIDForNotExludedResources(inv.PhysicalInventory_id);
            }
        }

        public void CloseLastOpenInventory()
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                // Takes the first inventory with no end date that the query returns. With none
                // open, it returns without saving.
                PhysicalInventory inv = dbContext.PhysicalInventories.Where(x => x.InventoryEnd == null).FirstOrDefault();
                if (inv == null)
                    return;

                inv.InventoryEnd = DateTime.Now;
                dbContext.SaveChanges();
            }
        }

        public void AddTeamDefinition(PhysicalInventoryTeamDefinition team)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                dbContext.PhysicalInventoryTeamDefinitions.Add(team);
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Does nothing when the team id is unknown; otherwise loads the worker by id and adds it
        /// to the team's many-to-many Resources collection.
        /// </summary>
        public void AssignWorkerToTeam(int teamID, int workerID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                PhysicalInventoryTeamDefinition td = dbContext.PhysicalInventoryTeamDefinitions.Where(x => x.PhysicalInventoryTeamDefinition_id == teamID).FirstOrDefault();
                if (td != null)
                {
                    Resource resource = dbContext.Resources.Where(x => x.Resource_id == workerID).FirstOrDefault();
                    td.Resources.Add(resource);
                    dbContext.SaveChanges();
                }
            }
        }

        public void DeleteWorkerFromTeam(int teamID, int workerID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                PhysicalInventoryTeamDefinition td = dbContext.PhysicalInventoryTeamDefinitions.Where(x => x.PhysicalInventoryTeamDefinition_id == teamID).FirstOrDefault();
                if (td != null)
                {
                    // Looks the worker up in the team's own Resources collection, so only a worker
                    // already assigned to this team can be matched.
                    Resource resource = td.Resources.Where(x => x.Resource_id == workerID).FirstOrDefault();
                    td.Resources.Remove(resource);
                    dbContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Selects non-deleted, non-disabled resources of types not excluded from inventory. The
        /// Disabled condition is stricter than the one in GetInventoryResourceDTOList.
        /// </summary>
        public void UpdateInventoryIDForNotExludedResources(int inventoryID)
        {
            using (AssetInventoryEntities dbContext = new AssetInventoryEntities(ConnectionString))
            {
                List<Resource> resources = dbContext.Resources.Where(x => x.ResourceType.ExcludedFromInventory == false && x.Deleted == false && x.Disabled == false).ToList();
                foreach (Resource resource in resources)
                {
                    // Sends one UPDATE per resource. The {0} and {1} placeholders are passed to
                    // ExecuteSqlCommand as parameters, so the ids are not spliced into the SQL
                    // text.
                    string query = "UPDATE ast.\"Resource\" SET \"PhysicalInventory_id\" = {0} WHERE \"Resource_id\" = {1}";
                    dbContext.Database.ExecuteSqlCommand(query, inventoryID, resource.Resource_id);
                }
            }
        }

        #region PROPERTY
        public string ConnectionString { get => connectionString; set => connectionString = value; }
        #endregion PROPERTY
    }

    /// <summary>
    /// Stores a batch of sheet headers under the currently open inventory, creating an inventory
    /// first when none is open. It uses the context passed in and does not dispose it.
    /// </summary>
    public class AssetInventorySheetsImporter
    {

        private AssetInventoryEntities entities;
        public AssetInventorySheetsImporter(AssetInventoryEntities entities) {
            this.entities = entities;
        }

        public bool Import(List<PhysicalInventorySheetHeaderDTO> sheets)
        {
            // An empty list returns false before anything is read or written; a null list throws
            // when Count is read.
            if (sheets.Count == 0)
                return false;

            PhysicalInventory processedInventory = entities.PhysicalInventories.Where(x=>x.InventoryEnd==null).FirstOrDefault();
            if (processedInventory == null)
            {
                // A new inventory gets its start from the first sheet and its end from the last
                // sheet, so it is stored already closed. DateTime.Parse throws if either string
                // cannot be parsed.
                processedInventory = new PhysicalInventory();
                processedInventory.InventoryStart = DateTime.Parse(sheets.First().InventoryStart);
                processedInventory.InventoryEnd = DateTime.Parse(sheets.Last().InventoryEnd);
                entities.PhysicalInventories.Add(processedInventory);
                // Saved before the loop so that PhysicalInventory_id is available to link each
                // sheet.
                entities.SaveChanges();
            }
            foreach(PhysicalInventorySheetHeaderDTO dtoSheet in sheets)
            {
                // The DTO is converted to an entity by an implicit conversion, then attached to
                // the chosen inventory by id.
                PhysicalInventorySheetHeader sheet = dtoSheet;
                sheet.PhysicalInventoryID = processedInventory.PhysicalInventory_id;
                entities.PhysicalInventorySheetHeaders.Add(sheet);
            }
            // One SaveChanges writes all sheets together after every header has been added.
            entities.SaveChanges();            
            return true;            
        }

    }

}
