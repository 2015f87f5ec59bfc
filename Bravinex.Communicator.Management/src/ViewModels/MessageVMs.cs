using Bravinex.Communicator.Common.DTO;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Bravinex.Communicator.Management.ViewModels
{
    public class StatementCreateVM
    {
        [Required]
        [Display(Name = "Tytuł")]
        public string Title { get; set; }
        [Required]
        [Display(Name = "Treść")]
        public string Content { get; set; }
        [Display(Name = "Ważny")]
        public bool IsImportant { get; set; }
        [Display(Name = "Data wygaśnięcia")]
        public DateTime? Expiration { get; set; }
        [Display(Name = "Data publikacji")]
        public DateTime? PublishDate { get; set; }
        /// <summary>
        /// The ids of the users chosen as recipients.
        /// </summary>
        public string[] SelectedGroups { get; set; }
        public List<User> Users { get; set; }
        public List<IFormFile> FileImages { get; set; }
    }

    public class WelcomeMessageEditVM
    {
        public int MessageId { get; set; }
        [Required]
        [Display(Name = "Tytuł")]
        public string Title { get; set; }
        [Display(Name = "Treść")]
        public string Text { get; set; }
        [Display(Name = "Aktywna")]
        public bool IsActive { get; set; }
        public List<IFormFile> FileImages { get; set; }
    }
}
