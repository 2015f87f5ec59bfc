/*
 * Entity for a user group with a caller-supplied GUID key, a required name, enabled and custom
 * flags and a Source, all serialized by data contract.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Bravinex.Communicator.Common.SharedModel;

    [DataContract]
    public class EFUserGroup
    {
        public EFUserGroup()
        {
        }
        public EFUserGroup(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        [Key]
        [DataMember]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid Id { get; set; }

        [Required]
        [Display(Name = "Nazwa")]
        [DataMember]
        public string Name { get; set; }

        [Display(Name = "Aktywna?")]
        [DataMember]
        public bool IsEnabled { get; set; }

        [Display(Name = "Użytkownika?")]
        [DataMember]
        public bool IsCustom { get; set; }

        [DataMember]
        public EntitySource Source { get; set; }
        
        /// <summary>
        /// Compares only Id and Name, so two groups that differ only in IsEnabled, IsCustom or
        /// Source count as equal; b must not be null.
        /// </summary>
        public bool IsEqual(EFUserGroup b)
        {
            return Id == b.Id
                && Name == b.Name;
        }
    }
}
