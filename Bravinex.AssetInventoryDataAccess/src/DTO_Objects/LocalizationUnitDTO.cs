using System.Runtime.Serialization;

namespace Bravinex.AssetInventoryDataAccess.DTO_Objects
{
    [DataContract]
    public class LocalizationUnitDTO
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int ParentLocalizationID { get; set; }
    }
}
