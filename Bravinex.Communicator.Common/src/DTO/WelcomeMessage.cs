using Bravinex.Communicator.Common.DBEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// A message shown to users when they log in, with its images.
    /// </summary>
    [DataContract]
    public class WelcomeMessage
    {
        public WelcomeMessage()
        {
            Images = new List<DBImage>();
        }

        public WelcomeMessage(EFWelcomeMessage message)
        {
            MessageId = message.MessageId;
            IsActive = message.IsActive;
            Date = message.Date;
            Title = message.Title;
            Text = message.Text;
            Images = message.Images?.ConvertAll(i => new DBImage(i)) ?? new List<DBImage>();
            AuthorId = message.Author_UserId;
        }

        /// <summary>
        /// A null entity gives null, so a missing message reaches the caller as null.
        /// </summary>
        public static WelcomeMessage Convert(EFWelcomeMessage message)
        {
            return message == null ? null : new WelcomeMessage(message);
        }

        [DataMember]
        [Display(Name = "Id")]
        public int MessageId { get; set; }

        [DataMember]
        [Display(Name = "Aktywna")]
        public bool IsActive { get; set; }

        [DataMember]
        [Display(Name = "Data")]
        public DateTime Date { get; set; }

        [DataMember]
        [Display(Name = "Tytuł")]
        public string Title { get; set; }

        [DataMember]
        [Display(Name = "Treść")]
        public string Text { get; set; }

        [DataMember]
        public List<DBImage> Images { get; set; }

        [DataMember]
        [Display(Name = "Autor Id")]
        public string AuthorId { get; set; }
    }
}
