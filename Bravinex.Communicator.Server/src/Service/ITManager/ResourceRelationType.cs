namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// Kinds of link in ITManager's ast.ResourceRelation (its RelationType_id), with the ids the
    /// asset inventory uses too (its ConstValues).
    /// </summary>
    public enum ResourceRelationType
    {
        /// <summary>
        /// Workstation (Resource1) used by a worker (Resource2).
        /// </summary>
        WORKSTATION_TO_WORKER = 1,

        /// <summary>
        /// Licence (Resource1) assigned to a worker (Resource2).
        /// </summary>
        LICENSE_TO_WORKER = 2,

        /// <summary>
        /// Any other resource (Resource1) assigned to a worker (Resource2).
        /// </summary>
        RESOURCE_TO_WORKER = 4,

        /// <summary>
        /// Worker to worker: the user (Resource1) and the manager (Resource2), as GetUsers reads
        /// it; the asset inventory's WORKER_TO_WORKER relation.
        /// </summary>
        LIFESPAN = 7
    }
}
