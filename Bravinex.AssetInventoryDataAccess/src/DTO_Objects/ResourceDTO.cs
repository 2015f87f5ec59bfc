using System;
using System.Runtime.Serialization;

namespace Bravinex.AssetInventoryDataAccess.DTO_Objects
{
    [DataContract]
    public class ResourceDTO
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string InventoryNo { get; set; }

        [DataMember]
        public string FinancialInventoryNo { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Vendor { get; set; }

        [DataMember]
        public string Distributor { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember]
        public string SerialNo { get; set; }

        [DataMember]
        public string PartNo { get; set; }

        [DataMember]
        public string PurchaseInvoiceNo { get; set; }

        [DataMember]
        public string PurchaseDate { get; set; }

        [DataMember]
        public Nullable<double> PurchaseGrossValue { get; set; }

        [DataMember]
        public string AssignedWorkers { get; set; }

        [DataMember]
        public ResourceTypeDTO  ResourceType{ get; set; }

        [DataMember]
        public LocalizationUnitDTO  LocalizationUnit { get; set; }
    }
}
