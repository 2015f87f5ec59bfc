using System.Runtime.Serialization;

namespace Bravinex.AssetInventoryDataAccess.DTO_Objects
{
    [DataContract]
    public class PhysicalInventorySheetItemDTO
    {

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string ResourceName { get; set; }

        [DataMember]
        public string ResourceInventoryNo { get; set; }

        [DataMember]
        public int ResourceID { get; set; }

        [DataMember]
        public int ResourceTypeID { get; set; }

        [DataMember]
        public int ResourceLocalizationUnitID { get; set; }
    }
}
