using Bravinex.Communicator.Common.DTO.Updater;
using Microsoft.AspNetCore.Http;
using System.ComponentModel.DataAnnotations;

namespace Bravinex.Communicator.Management.ViewModels.Settings
{
    /// <summary>
    /// The address the console listens at ("server.urls" of its hosting settings).
    /// </summary>
    public class ConsoleAddressVM
    {
        [Required]
        [Display(Name = "Adres konsoli")]
        public string Address { get; set; }
    }

    public class UpdaterSettingsVM
    {
        [Display(Name = "Automatyczna aktualizacja klientów")]
        public bool AutoUpdate { get; set; }
        [Display(Name = "Bieżąca paczka")]
        public string CurrentFile { get; set; }
        [Display(Name = "Nowa paczka instalacyjna")]
        public IFormFile ClientInstaller { get; set; }
        public UpdateInfo Info { get; set; }
    }
}

namespace Bravinex.Communicator.Management.ViewModels.Account
{
    public class ResetGlobalKeyViewModel
    {
        public bool IsPreviousPasswordRequired { get; set; }
        [Display(Name = "Poprzedni klucz")]
        public string PreviousSecretKey { get; set; }
        [Required]
        [Display(Name = "Nowy klucz")]
        public string NewSecretKey { get; set; }
    }

    public class LoginViewModel
    {
        [Required]
        [Display(Name = "Login")]
        public string UserName { get; set; }
        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Hasło")]
        public string Password { get; set; }
    }
}
