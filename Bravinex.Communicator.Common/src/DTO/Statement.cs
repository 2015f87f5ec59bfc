/*
 * Carries one statement between layers, with its text, importance flag, title, publish and expiry
 * dates, author id and a list of signatures. It can be built from an EFStatement by copying scalar
 * fields across. ShortContent and Time are read-only views derived from Content and Created for
 * display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.Tools;

namespace Bravinex.Communicator.Common.DTO
{
    [DataContract()]
    public class Statement
    {
        public Statement()
        {
            // Starting with an empty list means code can add signatures without a null check.
            Signatures = new List<StatementSignature>();
        }

        /// <summary>
        /// Chaining to this() creates the empty Signatures list, which this constructor does not
        /// fill from the entity. Author_UserId is copied into AuthorId.
        /// </summary>
        public Statement(EFStatement statement)
            : this()
        {
            StatementId = statement.StatementId;
            Content = statement.Content;
            IsImportant = statement.IsImportant;
            Created = statement.Created;
            Title = statement.Title;
            PublishDate = statement.PublishDate;
            Expiration = statement.Expiration;
            AuthorId = statement.Author_UserId;
        }
        [DataMember]
        [Display(Name = "Id")]
        public int StatementId { get; set; }

        [DataMember]
        [Required]
        [Display(Name = "Treść")]
        public string Content { get; set; }

        [DataMember]
        [Display(Name = "Ważny")]
        public bool IsImportant { get; set; }

        [DataMember]
        [Display(Name = "Utworzony")]
        public DateTime Created { get; set; } // Pole Created zawiera datę w UTC i należy zawsze przetworzyć je na lokalny czas

        [DataMember]
        [Display(Name = "Data publikacji")]
        public DateTime? PublishDate { get; set; }

        [DataMember]
        [Display(Name = "Podpisy")]
        public virtual List<StatementSignature> Signatures { get; set; }

        [DataMember]
        [Display(Name = "Autor Id")]
        public string AuthorId { get; set; }

        [DataMember]
        [Display(Name = "Tytuł")]
        public string Title { get; set; }

        [DataMember]
        [Display(Name = "Data ważności")]
        public DateTime? Expiration { get; set; }

        public string ShortContent
        {
            get
            {
                // Delegates to the Shorten extension with a limit of 35.
                return Content.Shorten(35);
            }
        }

        public string Time
        {
            get
            {
                // Converts Created to the machine's local zone and keeps only the 24-hour time of
                // day, so the date is lost. For example, it gives "14:05:09".
                return TimeZone.CurrentTimeZone.ToLocalTime(Created).ToString("HH:mm:ss");
            }
        }
    }
}
