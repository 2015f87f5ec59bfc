/*
 * Fixed Polish messages for saving and server-restart outcomes, plus the default login name. As
 * const values, they are copied into each caller at compile time.
 */
namespace Bravinex.Communicator.Management.Models
{
    public class ManagementSettings
    {
        public const string SavedChanges = "Zmiany zostały zapisane";
        public const string ServerRestarting = "Trwa ponowne uruchomienie serwera, spróbuj zalogować się za jakiś czas";
        public const string ServerRestart = "Server właśnie został zrestartowany.";
        public const string ServerRestartFail = "Nie udało się ponownie uruchomić serwera, spróbuj lokalnie za pomocą \"services.msc\"";
        public const string DefaultLogin = "admin3";
        /// <summary>
        /// This is a verbatim string, so its line break and leading spaces are part of the message.
        /// </summary>
        public const string FirsConfigFailed = @"Pierwsza konfiguracja nie powiodła się, zaloguj się normalnie 
                                                za pomocą użytkownika admin3 i hasła admin3.";
    }
}
