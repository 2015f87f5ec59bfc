namespace Bravinex.Communicator.Common.DTO.Updater
{
    /// <summary>
    /// The newest client release as the update server describes it in JSON.
    /// </summary>
    public class UpdateInfo
    {
        public string Version { get; set; }

        public string Description { get; set; }
    }
}
