/*
 * Maps a HELPDESK_CATEGORY row through LINQ to SQL column attributes, with ParentId linking
 * categories into a tree. FullName alone lacks a Column attribute, so it is never loaded or saved
 * and must be filled by the caller.
 */
using System.Data.Linq.Mapping;

namespace Bravinex.Communicator.Common.ITManagerHelpdesk
{
    [Table(Name = "HELPDESK_CATEGORY")]
    public class ITMHelpdeskCategory
    {
        [Column(Name = "HELPDESK_CATEGORY_ID")]
        public int Id { get; set; }

        [Column(Name = "parent")]
        public int? ParentId { get; set; }

        [Column(Name = "name")]
        public string Name { get; set; }

        [Column(Name = "priority_id")]
        public int? PriorityId { get; set; }

        [Column(Name = "hint")]
        public string Hint { get; set; }

        [Column(Name = "image")]
        public byte[] Image { get; set; }

        // Pomocnicza w celach wyświetlania pełnej nazwy wraz z przodkami drzewa kategori
        public string FullName { get; set; }
    }
}
