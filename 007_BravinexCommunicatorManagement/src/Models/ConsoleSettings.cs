using System.ComponentModel.DataAnnotations;

namespace Bravinex.Communicator.Management.Models
{
    public class ConsoleSettings
    {
        [Required]
        [Display(Name = "Zezwalaj na podgląd historii wiadomości")]
        public bool AllowBrowsingMessageHistory { get; set; }

        public static ConsoleSettings LoadDefaults()
        {
            return new ConsoleSettings()
            {
                AllowBrowsingMessageHistory = false
            };
        }
    }
}
