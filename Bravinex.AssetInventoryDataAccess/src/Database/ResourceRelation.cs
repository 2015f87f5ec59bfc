/*
 * Entity linking two resources by their IDs under a relation type ID. It also holds the creation
 * time, the author and an optional license key ID, and both of its navigation properties reference
 * Resource.
 */
namespace Bravinex.AssetInventoryDataAccess.Database
{
    using System;
    
    public class ResourceRelation
    {
        public int ResourceRelation_id { get; set; }
        public int RelationType_id { get; set; }
        public int Resource1_id { get; set; }
        public int Resource2_id { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<int> LicenseKey_id { get; set; }
    
        public virtual Resource Resource { get; set; }
        public virtual Resource Resource1 { get; set; }
    }
}
