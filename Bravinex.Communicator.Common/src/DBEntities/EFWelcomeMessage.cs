/*
 * Entity Framework entity for a welcome message, holding its images and an author linked through a
 * user id foreign key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Bravinex.Communicator.Common.DBEntities
{
    public class EFWelcomeMessage
    {
        [Key]
        public int MessageId { get; set; }
        public bool IsActive { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public List<EFImage> Images { get; set; }

        public EFUser Author { get; set; }

        [ForeignKey("Author")]
        public string Author_UserId { get; set; }
        public string Test1 { get; set; }

        public EFWelcomeMessage()
        {
            // New instances start with an empty list, so images can be added without a null check.
            Images = new List<EFImage>();
        }
    }
}
