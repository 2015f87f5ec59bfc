/*
 * Serializable copy of an organizational unit; ParentId links units into a tree by pointing to
 * another unit's Id.
 */
using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract ]
    public class OrganizationalUnit
    {
        public OrganizationalUnit()
        {

        }

        /// <summary>
        /// Copies the four fields one to one; a null unit throws NullReferenceException.
        /// </summary>
        public OrganizationalUnit(EFOrganizationalUnit unit)
        {
            this.Id = unit.Id;
            this.Name = unit.Name;
            this.IsCustom = unit.IsCustom;
            this.ParentId = unit.ParentId;

        }

        [DataMember]
        public Guid? Id { get; set; }

        [DataMember]
        public Boolean IsCustom { get; set; }

        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// Nullable, so a unit may have no parent.
        /// </summary>
        [DataMember]
        public Guid? ParentId { get; set; }
    }
}
