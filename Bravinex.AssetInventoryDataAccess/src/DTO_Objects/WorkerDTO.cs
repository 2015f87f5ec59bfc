using System.Runtime.Serialization;

namespace Bravinex.AssetInventoryDataAccess.DTO_Objects
{
    [DataContract]
    public class WorkerDTO
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }
    }
}
