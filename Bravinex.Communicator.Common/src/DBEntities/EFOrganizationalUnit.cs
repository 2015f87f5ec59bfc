/*
 * Entity for an organizational unit that forms a tree through a nullable ParentId pointing at
 * another unit. Ids are supplied by the caller rather than generated by the database. FullName
 * walks up the parent chain, and IsEqual compares only id, name and parent id.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Bravinex.Communicator.Common.SharedModel;

    public class EFOrganizationalUnit
    {
        public EFOrganizationalUnit()
        {
        }

        public EFOrganizationalUnit(Guid id, string name, Guid? parentId = null)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid Id { get; set; }

        [Required]
        [Display(Name = "Nazwa")]
        public string Name { get; set; }

        [Display(Name = "Aktywna?")]
        public bool IsEnabled { get; set; }

        [Display(Name = "Użytkownika?")]
        public bool IsCustom { get; set; }

        public Guid? ParentId { get; set; }

        [ForeignKey("ParentId")]
        [Display(Name = "Jednostka nadrzędna")]
        public virtual EFOrganizationalUnit Parent { get; set; }

        public EntitySource Source { get; set; }

        /// <summary>
        /// Builds the path from the root down: unit C with parent B under root A yields "A/B/C".
        /// The walk stops at the first null Parent.
        /// </summary>
        public string FullName
        {
            get
            {
                var names = new List<string>();

                for (var o = this; o != null; o = o.Parent)
                {
                    names.Add(o.Name);
                }

                names.Reverse();

                return string.Join("/", names);
            }
        }

        /// <summary>
        /// IsEnabled, IsCustom and Source are ignored, and b must not be null.
        /// </summary>
        public bool IsEqual(EFOrganizationalUnit b)
        {
            return Id == b.Id
                && Name == b.Name
                && ParentId == b.ParentId;
        }
    }
}
