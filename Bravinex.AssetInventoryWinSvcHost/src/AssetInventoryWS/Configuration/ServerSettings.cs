namespace Bravinex.AssetInventoryWS.Configuration
{
    /// <summary>
    /// The service's settings, as ServerSettings.xml beside the exe holds them.
    /// </summary>
    public class ServerSettings
    {
        /// <summary>
        /// Where the service listens.
        /// </summary>
        public ServiceSettings Service { get; set; }

        /// <summary>
        /// The EF connection string of AssetInventoryEntities.
        /// </summary>
        public string ConnectionString { get; set; }
    }

    public class ServiceSettings
    {
        public string ServerAddress { get; set; }

        public int ServerPort { get; set; }
    }
}
