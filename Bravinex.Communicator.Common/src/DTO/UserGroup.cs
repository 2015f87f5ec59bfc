/*
 * Serializable copy of a user group, made of its Id, name and custom flag, filled from an
 * EFUserGroup.
 */
using System;
using System.Runtime.Serialization;
using Bravinex.Communicator.Common.DBEntities;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract ]
    public class UserGroup
    {
        public UserGroup()
        {

        }

        /// <summary>
        /// Copies the three fields one to one; a null group throws NullReferenceException.
        /// </summary>
        public UserGroup(EFUserGroup group)
        {
            this.Id = group.Id;
            this.Name = group.Name;
            this.IsCustom = group.IsCustom;
        }

        [DataMember]
        public Guid Id { get; set; }


        [DataMember]
        public Boolean IsCustom { get; set; }

        [DataMember]
        public String Name { get; set; }
    }
}
