using System.ComponentModel.DataAnnotations;

namespace Bravinex.Communicator.Management.Models
{
    public class ConsoleSettings
    {
        [Required]
        [Display(Name = "Zezwalaj na podgląd historii wiadomości")]
        public bool AllowBrowsingMessageHistory { get; set; }

        /// <summary>
        /// Where the updater page reads the newest client release (update.json); a file without it
        /// keeps this default.
        /// </summary>
        [Display(Name = "Adres informacji o najnowszej wersji klienta")]
        public string UpdateInfoAddress { get; set; } = "http://files.example/download/communicator/update.json";

        public static ConsoleSettings LoadDefaults()
        {
            return new ConsoleSettings()
            {
                AllowBrowsingMessageHistory = false
            };
        }
    }
}
