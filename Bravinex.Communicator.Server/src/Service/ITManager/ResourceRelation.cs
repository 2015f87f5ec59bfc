using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// Directed link between two resources (ast.ResourceRelation), of the kind RelationType gives
    /// (a ResourceRelationType value).
    /// </summary>
    [Table(Name = "ast.ResourceRelation")]
    public class ResourceRelation
    {
        [Column(Name = "ResourceRelation_id", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Name = "RelationType_id", CanBeNull = false)]
        public int RelationType { get; set; }

        /// <summary>
        /// Id of the resource the link starts at (for LIFESPAN, the user).
        /// </summary>
        [Column(Name = "Resource1_id", CanBeNull = false)]
        public int Resource1 { get; set; }

        /// <summary>
        /// Id of the resource the link points to (for LIFESPAN, the manager).
        /// </summary>
        [Column(Name = "Resource2_id", CanBeNull = false)]
        public int Resource2 { get; set; }
    }
}
