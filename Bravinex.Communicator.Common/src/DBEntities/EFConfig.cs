/*
 * Entity Framework row for a named configuration entry, where Name is required, Value may be null
 * and Id is the key.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System.ComponentModel.DataAnnotations;

    public class EFConfig
    {
        public EFConfig()
        {
        }

        public EFConfig(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [Key]
        public int Id { get; set; }

        [Required]
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
