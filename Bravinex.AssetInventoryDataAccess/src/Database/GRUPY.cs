/*
 * Entity for a group row, some of which the repository exposes as localization units. The
 * constructor creates empty sets for all five navigation collections, so code can add to them on a
 * new instance without null checks. The implicit operator copies only the id, the name and the
 * parent id into a LocalizationUnitDTO and ignores every other column.
 */
namespace Bravinex.AssetInventoryDataAccess.Database
{
    using Bravinex.AssetInventoryDataAccess.DTO_Objects;
    using System;
    using System.Collections.Generic;
    
    public class GRUPY
    {
        /// <summary>
        /// The HashSet instances stand in for the collections until the entity is loaded or
        /// populated, so Add calls on a new GRUPY do not hit null.
        /// </summary>
        public GRUPY()
        {
            this.PhysicalInventorySheetHeaders = new HashSet<PhysicalInventorySheetHeader>();
            this.PhysicalInventorySheetItems = new HashSet<PhysicalInventorySheetItem>();
            this.Resources = new HashSet<Resource>();
            this.Resources1 = new HashSet<Resource>();
            this.Resources2 = new HashSet<Resource>();
        }
    
        public int GRUPA_ID { get; set; }
        public Nullable<int> FIRMA_ID { get; set; }
        public string GRUPA_NAZWA { get; set; }
        public string CSZ { get; set; }
        public Nullable<int> PARENT_ID { get; set; }
        public string GRUPA_MS { get; set; }
        public string PULA_IP { get; set; }
        public string GRUPA_RG { get; set; }
        public string GRUPA_WWW { get; set; }
        public string GRUPA_APP { get; set; }
        public string GRUPA_USR { get; set; }
        public Nullable<int> RG_ID { get; set; }
        public Nullable<int> S_SRV_ID { get; set; }
        public Nullable<int> S_GR_ID { get; set; }
        public Nullable<int> S_FIRMA_ID { get; set; }
        public string BLOKADA { get; set; }
        public Nullable<int> DS_TRUE { get; set; }
        public string OSOBY { get; set; }
        public string RMA { get; set; }
        public string RMU { get; set; }
        public string RMF { get; set; }
        public string RMC { get; set; }
        public string RMKM { get; set; }
        public string RMSM { get; set; }
        public string AD { get; set; }
        public string CREATED_AT { get; set; }
        public string LDAP_PATH { get; set; }
        public string AD_GUID { get; set; }
        public string UKRYJ { get; set; }
        public string MIGRATOR_DEFAULT { get; set; }
        public string ROOT { get; set; }
        public string LDAP_SERVER { get; set; }
        public Nullable<int> DOMAIN_CONTROLLER_ID { get; set; }
        public string AD_SID { get; set; }
        public string UNSYNCHRO_AD_USERS_DEFAULT { get; set; }
        public string FULL_PATH { get; set; }
        public Nullable<int> TYP { get; set; }
        public string UNASSIGNED { get; set; }
        public string GRUPA_IDN { get; set; }
        public bool DefaultOrganizationalUnit { get; set; }
        public string GRUPA_OPIS { get; set; }
    
        public virtual ICollection<PhysicalInventorySheetHeader> PhysicalInventorySheetHeaders { get; set; }
        public virtual ICollection<PhysicalInventorySheetItem> PhysicalInventorySheetItems { get; set; }
        public virtual ICollection<Resource> Resources { get; set; }
        public virtual ICollection<Resource> Resources1 { get; set; }
        public virtual ICollection<Resource> Resources2 { get; set; }

        #region OPERATOR
        /// <summary>
        /// Used when GetLocalizationUnitDTOList adds each group to its list. A null PARENT_ID
        /// becomes 0, so 0 in the DTO means no parent. Example: PARENT_ID 15 becomes 15, and null
        /// becomes 0.
        /// </summary>
        public static implicit operator LocalizationUnitDTO(GRUPY g)
        {
            LocalizationUnitDTO localizationUnitDTO = new LocalizationUnitDTO();
            localizationUnitDTO.ID = g.GRUPA_ID;
            localizationUnitDTO.Name = g.GRUPA_NAZWA;
            localizationUnitDTO.ParentLocalizationID = g.PARENT_ID == null ? 0 : (int)g.PARENT_ID;
            return localizationUnitDTO;
        }
        #endregion OPERATOR
    }
}
