using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Bravinex.AssetInventoryDataAccess.DTO_Objects
{
    [DataContract]
    public class PhysicalInventoryTeamDefinitionDTO
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<WorkerDTO> Workers { get; set; }
    }
}
