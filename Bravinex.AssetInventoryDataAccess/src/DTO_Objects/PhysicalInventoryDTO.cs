using System;
using System.Runtime.Serialization;


namespace Bravinex.AssetInventoryDataAccess.DTO_Objects
{
    [DataContract]
    public class PhysicalInventoryDTO
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string InventoryName { get; set; }

        [DataMember]
        public String InventoryMethod { get; set;}//Metoda inwentaryzacji

        [DataMember]
        public string InventoryStart { get; set; }//Dzieñ rozpoczêcia inwentaryzacji

        [DataMember]
        public string InventoryEnd { get; set; }//Dzieñ zakoñczenia inwentaryzacji

        [DataMember]
        public string OrganizationName { get; set; }//nazwa organizacji

        [DataMember]
        public int InventoryTypeID { get; set; }//id typu spisu
    }
}
