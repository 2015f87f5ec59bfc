namespace Bravinex.AssetInventoryDataAccess.Database
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;


    public class AssetInventoryEntities : DbContext
    {
        public AssetInventoryEntities(string connectionString)
            : base(connectionString)
        {
        }

        public AssetInventoryEntities()
            : base("name=AssetInventoryEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<PhysicalInventory> PhysicalInventories { get; set; }
        public virtual DbSet<PhysicalInventorySheetHeader> PhysicalInventorySheetHeaders { get; set; }
        public virtual DbSet<PhysicalInventorySheetItem> PhysicalInventorySheetItems { get; set; }
        public virtual DbSet<PhysicalInventoryTeamDefinition> PhysicalInventoryTeamDefinitions { get; set; }
        public virtual DbSet<PhysicalInventoryType> PhysicalInventoryTypes { get; set; }
        public virtual DbSet<Resource> Resources { get; set; }
        public virtual DbSet<ResourceRelation> ResourceRelations { get; set; }
        public virtual DbSet<ResourceType> ResourceTypes { get; set; }
        public virtual DbSet<GRUPY> GRUPies { get; set; }
    
        public virtual ObjectResult<PhysicalInventoryLacksReport_Result> PhysicalInventoryLacksReport(Nullable<int> physicalInventoryID, string location, string subLocation, Nullable<int> invetoried)
        {
            var physicalInventoryIDParameter = physicalInventoryID.HasValue ?
                new ObjectParameter("PhysicalInventoryID", physicalInventoryID) :
                new ObjectParameter("PhysicalInventoryID", typeof(int));
    
            var locationParameter = location != null ?
                new ObjectParameter("Location", location) :
                new ObjectParameter("Location", typeof(string));
    
            var subLocationParameter = subLocation != null ?
                new ObjectParameter("SubLocation", subLocation) :
                new ObjectParameter("SubLocation", typeof(string));
    
            var invetoriedParameter = invetoried.HasValue ?
                new ObjectParameter("Invetoried", invetoried) :
                new ObjectParameter("Invetoried", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<PhysicalInventoryLacksReport_Result>("PhysicalInventoryLacksReport", physicalInventoryIDParameter, locationParameter, subLocationParameter, invetoriedParameter);
        }
    
        public virtual ObjectResult<string> PhysicalInventoryRoomsNotInventoriedReport(Nullable<int> physicalInventoryID)
        {
            var physicalInventoryIDParameter = physicalInventoryID.HasValue ?
                new ObjectParameter("PhysicalInventoryID", physicalInventoryID) :
                new ObjectParameter("PhysicalInventoryID", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<string>("PhysicalInventoryRoomsNotInventoriedReport", physicalInventoryIDParameter);
        }
    }
}
