using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Bravinex.AssetInventoryDataAccess.DTO_Objects
{
    [DataContract]
    public class PhysicalInventorySheetHeaderDTO
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string SheetName { get; set; }

        [DataMember]
        public string InventoryStart { get; set; }//Dzieñ rozpoczêcia inwentaryzacji

        [DataMember]
        public string InventoryEnd { get; set; }//Dzieñ zakoñczenia inwentaryzacji

        [DataMember]
        public int LocalizationUnitID { get; set; }

        [DataMember]
        public int TeamDefinitionID { get; set; }

        [DataMember]
        public int WorkerID { get; set; }

        [DataMember]
        public List<PhysicalInventorySheetItemDTO> SheetItems { get; set; }
    }
}
