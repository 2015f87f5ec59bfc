namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// Kinds of resource in ITManager's ast.Resource (its ResourceType_id); the numbers must match
    /// the rows of ITManager's ast.ResourceType. USER, WORKSTATION and LICENSE are the ids the asset
    /// inventory uses too (its ConstValues).
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// A person (a worker); ITMDataDownloader's password updates write it as 1.
        /// </summary>
        USER = 1,

        /// <summary>
        /// A workstation.
        /// </summary>
        WORKSTATION = 2,

        /// <summary>
        /// A software licence.
        /// </summary>
        LICENSE = 3,

        /// <summary>
        /// A group of users. No other code names its id: 4 is assumed.
        /// </summary>
        GROUP = 4
    }
}
