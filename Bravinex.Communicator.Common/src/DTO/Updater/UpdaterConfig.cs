using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO.Updater
{
    /// <summary>
    /// What the updater asks the server for: the client settings, the client version to install
    /// and the messenger's port.
    /// </summary>
    [DataContract]
    public class UpdaterConfig
    {
        [DataMember]
        public ClientSettings ClientSettings { get; set; }

        [DataMember]
        public Version CurrentClientVersion { get; set; }

        [DataMember]
        public int ServicePort { get; set; }
    }
}
