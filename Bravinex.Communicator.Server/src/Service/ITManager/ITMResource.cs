using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Server.Service.ITManager
{
    /// <summary>
    /// Row of ITManager's ast.Resource, the one table that holds every kind of resource (users,
    /// groups, workstations, ...), told apart by TypeId. Only the columns the messenger reads are
    /// mapped.
    /// </summary>
    [Table(Name = "ast.Resource")]
    public class ITMResource
    {
        [Column(Name = "Resource_id", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// One of ResourceType's values.
        /// </summary>
        [Column(Name = "ResourceType_id", CanBeNull = false)]
        public int TypeId { get; set; }

        /// <summary>
        /// GRUPA_ID of the resource's organisational unit (ITMOU.Id).
        /// </summary>
        [Column(Name = "OU_id", CanBeNull = true)]
        public int? OuId { get; set; }

        /// <summary>
        /// The domain controller the resource was read from; null for one made in ITManager.
        /// </summary>
        [Column(Name = "DomainController_id", CanBeNull = true)]
        public int? DomainControllerId { get; set; }

        /// <summary>
        /// A user's display name, or a group's name.
        /// </summary>
        [Column(Name = "Name", CanBeNull = true)]
        public string Name { get; set; }

        [Column(Name = "Deleted", CanBeNull = false)]
        public bool Deleted { get; set; }

        [Column(Name = "Disabled", CanBeNull = false)]
        public bool Disabled { get; set; }

        /// <summary>
        /// The Active Directory object Guid as text, when the resource came from there.
        /// </summary>
        [Column(Name = "Guid", CanBeNull = true)]
        public string Guid { get; set; }

        [Column(Name = "UserLogin", CanBeNull = true)]
        public string UserLogin { get; set; }

        /// <summary>
        /// The hashed password; null or empty when the user has none yet.
        /// </summary>
        [Column(Name = "UserPassword", CanBeNull = true)]
        public string Password { get; set; }

        [Column(Name = "UserEmail", CanBeNull = true)]
        public string UserEmail { get; set; }

        /// <summary>
        /// The user's job title.
        /// </summary>
        [Column(Name = "UserHeldPosition", CanBeNull = true)]
        public string Title { get; set; }

        [Column(Name = "TelephoneNo", CanBeNull = true)]
        public string UserPhone { get; set; }

        [Column(Name = "UserMobilePhone", CanBeNull = true)]
        public string UserMobilePhone { get; set; }

        /// <summary>
        /// The user's office (the first of the location fields).
        /// </summary>
        [Column(Name = "Localization1", CanBeNull = true)]
        public string Office { get; set; }

        /// <summary>
        /// The user's picture (Active Directory's thumbnailPhoto), or null.
        /// </summary>
        [Column(Name = "AdThumbnailPhoto", CanBeNull = true)]
        public byte[] AccountImage { get; set; }
    }
}
