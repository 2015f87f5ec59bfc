/*
 * Integer IDs for resource types and for resource relation types, kept as compile-time constants
 * so code can compare against fixed values.
 */
namespace Bravinex.AssetInventoryDataAccess
{
    public static class ConstValues
    {
        public const int WORKER_RESOURCE_TYPE_ID = 1;
        public const int WORKSTATION_RESOURCE_TYPE_ID = 2;
        public const int LICENSE_RESOURCE_TYPE_ID = 3;

        /// <summary>
        /// Relation type IDs are numbered separately from resource type IDs, so 1 here is unrelated
        /// to the worker type.
        /// </summary>
        public const int WORKSTATION_TO_WORKER_RESOURCE_RELATION_TYPE_ID = 1;
        public const int LICENSE_TO_WORKER_RESOURCE_RELATION_TYPE_ID = 2;
        public const int RESOURCE_TO_WORKER_RESOURCE_RELATION_TYPE_ID = 4;
        public const int WORKER_TO_WORKER_RESOURCE_RELATION_TYPE_ID = 7;
    }
}
