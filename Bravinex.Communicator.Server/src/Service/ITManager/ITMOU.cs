using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// Organisational unit: a row of ITManager's dbo.GRUPY; ParentId links units into a tree,
    /// null at a root.
    /// </summary>
    [Table(Name = "dbo.GRUPY")]
    public class ITMOU
    {
        [Column(Name = "GRUPA_ID", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column(Name = "GRUPA_NAZWA", CanBeNull = true)]
        public string Name { get; set; }

        [Column(Name = "PARENT_ID", CanBeNull = true)]
        public int? ParentId { get; set; }

        /// <summary>
        /// The Active Directory object Guid as text, when the unit came from there.
        /// </summary>
        [Column(Name = "AD_GUID", CanBeNull = true)]
        public string Guid { get; set; }

        /// <summary>
        /// 'T' for a hidden unit.
        /// </summary>
        [Column(Name = "UKRYJ", CanBeNull = true)]
        public char? Hide { get; set; }

        /// <summary>
        /// The domain controller the unit was read from; null for one made in ITManager.
        /// </summary>
        [Column(Name = "DOMAIN_CONTROLLER_ID", CanBeNull = true)]
        public int? DomainControllerId { get; set; }
    }
}
