/*
 * Holds the server's configuration as serializable groups of settings, each deriving from
 * SettingBase, and gathers one instance of each group in Settings. Data-contract attributes decide
 * what travels in service messages. XmlSerializer attributes decide what is written to the XML
 * file, and some members appear in only one of the two. DataAnnotations attributes give labels and
 * validation ranges that apply only when something runs validation, while a few getters clamp or
 * default values themselves. EMailSettings reads its mail templates from disk on first use and
 * caches them in static fields that all instances share.
 */
using System;
using System.Runtime.Serialization;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.Tools;
using System.ComponentModel.DataAnnotations;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// Has no members of its own; the KnownType list lets DataContractSerializer accept any of
    /// these subclasses wherever a member is declared as SettingBase.
    /// </summary>
    [DataContract()]
    [KnownType(typeof(ServerSettings))]
    [KnownType(typeof(DataSourcesSettings))]
    [KnownType(typeof(EMailSettings))]
    [KnownType(typeof(GeneralSettings))]
    [KnownType(typeof(ArchivizationSettings))]
    [KnownType(typeof(LicenseSettings))]
    [KnownType(typeof(ClientSettings))]
    [KnownType(typeof(VideoSettings))]
    [KnownType(typeof(SynchronizationSettings))]
    [KnownType(typeof(GlobalAdministration))]
    [KnownType(typeof(CalendarSettings))]
    [KnownType(typeof(DatabaseSettings))]
    public class SettingBase
    {
        
    }

    /// <summary>
    /// Mail server connection data plus the two user-notification texts built from template files.
    /// </summary>
    [DataContract]
    public class EMailSettings : SettingBase
    {
        /// <summary>
        /// Cached template text shared by every instance, filled on the first GetEmailText call and
        /// kept for the life of the process; a file that reads as empty or whitespace is read again
        /// on each call.
        /// </summary>
        private static string mailTemplate = null;
        private static string mailEditTemplate = null;
        [DataMember]
        [Required]
        [Display(Name = "Adres e-mail nadawcy")]
        [DataType(System.ComponentModel.DataAnnotations.DataType.EmailAddress)]
        public string SenderAddress { get; set; }
        [DataMember]
        [Display(Name = "Nazwa wyświetlana nadawcy")]
        public string SenderName { get; set; }
        [DataMember]
        [Required]
        [Display(Name = "Adres serwera poczty")]
        public string Host { get; set; }
        /// <summary>
        /// The setter accepts any int; the 1–65535 range is enforced only when DataAnnotations
        /// validation runs.
        /// </summary>
        [DataMember]
        [Display(Name = "Port")]
        [Required]
        [Range(1, 65535, ErrorMessage = "Proszę w prowadzić właściwy zakres ({0}-{1})")]
        public int Port { get; set; }
        [DataMember]
        [Display(Name = "SSL")]
        public bool EnableSSL { get; set; }
        [DataMember]
        [Display(Name = "Adresy ukrytych odbiorców")]
        public string CCAddresses { get; set; }
        [DataMember]
        [Display(Name = "Protokół")]
        public EMailProtocol Protocol { get; set; }
        [DataMember]
        [Display(Name = "Login")]
        public string UserName { get; set; }
        [DataMember]
        [Display(Name = "Hasło")]
        public string Password { get; set; }

        /// <summary>
        /// Loads the template file once, then replaces each of the three placeholders everywhere it
        /// occurs. For example, "Login: [USER_NAME]" with name "user1" becomes "Login: user1". A
        /// null argument removes its placeholder, because string.Replace treats a null new value as
        /// empty. If ReadAllText throws, the cache stays empty and the next call tries again.
        /// </summary>
        public string GetEmailText(string displayName, string name, string pass, string body = null)
        {
            if (string.IsNullOrWhiteSpace(mailTemplate))
            {
                mailTemplate = System.IO.File.ReadAllText(ServerData.ServerDefaultMailTeamplatesPath());
            }
            return mailTemplate
                .Replace("[USER_DISPLAYNAME]", displayName)
                .Replace("[USER_NAME]", name)
                .Replace("[USER_PASSWORD]", pass);
        }

        /// <summary>
        /// Works like GetEmailText but reads a different file into its own cache, so the two
        /// templates never overwrite each other.
        /// </summary>
        public string GetEmailEditText(string displayName, string name, string pass, string body = null)
        {
            if (string.IsNullOrWhiteSpace(mailEditTemplate))
            {
                mailEditTemplate = System.IO.File.ReadAllText(ServerData.ServerEditMailTeamplatesPath());
            }
            return mailEditTemplate
                .Replace("[USER_DISPLAYNAME]", displayName)
                .Replace("[USER_NAME]", name)
                .Replace("[USER_PASSWORD]", pass);
        }

    }

    [DataContract]
    public class ServerSettings : SettingBase
    {
        [DataMember]
        [Display(Name = "Adres serwera")]
        public string ServerHost { get; set; }
        [DataMember]
        [Display(Name = "Adres serwera pobierania")]
        public string ServerDownloadAddress { get; set; }
        [DataMember]
        [Display(Name = "Port główny")]
        [Required]
        [Range(1, 65535, ErrorMessage = "Proszę w prowadzić właściwy zakres ({0}-{1})")]
        public int MainPort { get; set; }
        [DataMember]
        [Display(Name = "Port transferu plików")]
        [Required]
        [Range(1, 65535, ErrorMessage = "Proszę w prowadzić właściwy zakres ({0}-{1})")]
        public int DownloadPort { get; set; }
        [DataMember]
        [Display(Name = "Port aktualizatora")]
        [Required]
        [Range(1, 65535, ErrorMessage = "Proszę w prowadzić właściwy zakres ({0}-{1})")]
        public int UpdaterPort { get; set; }
        [DataMember]
        [Display(Name = "Port konferencji audio-wideo")]
        [Required]
        [Range(1, 65535, ErrorMessage = "Proszę w prowadzić właściwy zakres ({0}-{1})")]
        public int ConferencingPort { get; set; }
        /// <summary>
        /// The display label gives the expected layout of this single string; this class does not
        /// parse it.
        /// </summary>
        [DataMember]
        [Display(Name = "Adresy serwerów autentykacji (addr1 domain1Name;...;addrn domainnName)")]
        public string AuthenticationServersAddresses { get; set; }
        /// <summary>
        /// These two have no DataMember, so service messages leave them out. XmlSerializer still
        /// writes them to the file because they are public and not XmlIgnore.
        /// </summary>
        public bool DebugMode { get; set; }
        public bool LegacyLogin { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string FullServiceAddress
        {
            get { return string.Format("net.tcp://{0}:{1}", ServerHost, MainPort); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string FullServiceDownloadAddress
        {
            // Unlike the main address, this one ends with a trailing slash.
            get { return string.Format("net.tcp://{0}:{1}/", ServerHost, DownloadPort); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public string UpdaterServerAddress
        {
            // Always points at localhost with no scheme, whatever ServerHost holds.
            get { return string.Format("localhost:{0}", UpdaterPort); }
        }
    }

    [DataContract()]
    public class GeneralSettings : SettingBase
    {
        /// <summary>
        /// Backing fields let the getters below return a corrected value while the setters store
        /// raw input.
        /// </summary>
        private int inactivityTimeBeforeClosingConversation;
        private int maxFileInactiveTimeBeforeDeleteMinutes;
        [DataMember]
        [Range(0, 64000, ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu ({1} - {2} MB)")]
        [Display(Name = "Maksymalny rozmiar pliku [MB]")]
        public int MaxUploadSizeMegabytes { get; set; }
        [DataMember]
        [Display(Name = "Powiadamiaj o utworzeniu użytkownika")]
        public bool NotifyUserCreate { get; set; }
        [DataMember]
        [Display(Name = "Powiadamiaj o zmianie użytkownika")]
        public bool NotifyUserChange { get; set; }
        [DataMember]
        [Range(1, 1440, ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu ({1} - {2} min.)")]
        [Display(Name = "Wymagany czas nieaktywności przed zamknięciem rozmowy [min.]")]
        public int InactivityTimeBeforeClosingConversation
        {
            // Stored 0 or a negative value reads back as 1. The upper bound of 1440 is not
            // clamped, so a stored 2000 reads back as 2000.
            get { return inactivityTimeBeforeClosingConversation < 1 ? 1 : inactivityTimeBeforeClosingConversation; }
            set { inactivityTimeBeforeClosingConversation = value; }
        }
        [DataMember]
        [Range(5, 43200, ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu ({1} - {2} min.)")]
        [Display(Name = "Czas po którym przesyłane między użytkownikami pliki są usuwane z serwera [min.]")]
        public int MaxFileInactiveTimeBeforeDeleteMinutes
        {
            get
            {
                // Anything up to and including 5 reads back as 5: a stored 3 gives 5, a stored 10
                // gives 10.
                return maxFileInactiveTimeBeforeDeleteMinutes <= 5 ? 5 : maxFileInactiveTimeBeforeDeleteMinutes;
            }
            set
            {
                maxFileInactiveTimeBeforeDeleteMinutes = value;
            }
        }
    }

    [DataContract]
    public class ArchivizationSettings : SettingBase
    {
        /// <summary>
        /// Remains DateTime.MinValue until something assigns it.
        /// </summary>
        [DataMember]
        [Display(Name = "Czas ostatniej archiwizacji")]
        public DateTime LastDatabaseArchivizationDate { get; set; }
        [DataMember]
        [Range(0, 64000, ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu ({1} - {2} (liczba dni))")]
        [Display(Name = "Odstęp pomiędzy archwizacjami [dni]")]
        public int DatabaseArchivizationIntervalDays { get; set; }
        [DataMember]
        [Range(0, 64000, ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu ({1} - {2} (liczba dni))")]
        [Display(Name = "Archiwizuj wiadomości starsze niż [dni]")]
        public int DatabaseArchivizationOlderThanDays { get; set; }
        [DataMember]
        [Display(Name = "Nie zapisuj rozmów (rozmowy są trwale usuwane!)")]
        public bool DoNotSave { get; set; }
    }

    [DataContract]
    public class LicenseSettings : SettingBase
    {
        /// <summary>
        /// IgnoreDataMember keeps CDParam out of service messages, while XmlSerializer still writes
        /// it to the file.
        /// </summary>
        [IgnoreDataMember]
        [Display(Name = "Klucz")]
        public string CDParam { get; set; }
        [IgnoreDataMember, System.Xml.Serialization.XmlIgnore]
        [Display(Name = "Data końca licencji")]
        [DataMember]
        public DateTime EndOfLicense { get; set; }
        [IgnoreDataMember, System.Xml.Serialization.XmlIgnore]
        [Display(Name = "Data końca wsparcia technicznego")]
        [DataMember]
        public DateTime EndOfSupport { get; set; }
        /// <summary>
        /// CompanyName and LicCount are XmlIgnore, so they travel in data contracts but are never
        /// written to or read from the XML file.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [Display(Name = "Klucz dla")]
        [DataMember]
        public string CompanyName { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        [DataMember]
        [Display(Name = "Ilość licencji")]
        public int LicCount { get; set; }

        /// <summary>
        /// A new object has EndOfLicense at DateTime.MaxValue, so it reads as never expiring.
        /// EndOfSupport starts at a fixed default.
        /// </summary>
        public LicenseSettings()
        {
            EndOfLicense = DateTime.MaxValue;
            EndOfSupport = new DateTime(2018, 1, 1);
        }
    }

    [DataContract()]
    public class ClientSettings : SettingBase
    {
        private string iconName;
        [DataMember]
        [Display(Name = "Zezwalaj na zamykanie")]
        public bool AllowClose { get; set; }
        [DataMember]
        [Display(Name = "Zezwalaj na wylogowanie")]
        public bool AllowLogout { get; set; }
        /// <summary>
        /// Validation allows only 0 to 3; what each number selects is decided elsewhere.
        /// </summary>
        [DataMember]
        [Display(Name = "Domyślny widok listy użytkowników")]
        [Range(0, 3)]
        public int DefaultUserListView { get; set; }
        [DataMember]
        [Display(Name = "Wyłącz zapisywanie poświadczeń")]
        public bool DisableSavingCredentials { get; set; }
        [DataMember]
        [Display(Name = "Wyłącz połączenia video")]
        public bool DisableVideoConferences { get; set; }
        [DataMember]
        [Display(Name = "Wyłącz transfer plików")]
        public bool DisableFileTransfer { get; set; }
        [DataMember]
        [Display(Name = "Wyłącz kalendarz")]
        public bool DisableCalendar { get; set; }
        [DataMember]
        [Display(Name = "Wyłącz historię rozmów")]
        public bool DisableConversationHistory { get; set; }
        [DataMember]
        [Display(Name = "Wyłącz załączniki (np. we wiad. pow.)")]
        public bool DisableAttachments { get; set; }
        [DataMember]
        [Display(Name = "Domyślna jakość video")]
        [Range(-2, 0)]
        public int VideoQuality { get; set; }
        [DataMember]
        public bool AutoUpdate { get; set; }
        [DataMember]
        public string AutoUpdateFileName { get; set; }
        [DataMember]
        public TimeSpan CalendarWorkingHoursStart { get; set; }
        [DataMember]
        public TimeSpan CalendarWorkingHoursEnd { get; set; }
        /// <summary>
        /// Excluded from XML; the file carries the version as text through CurrentVersionValue.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Version CurrentVersion { get; set; }
        public string CurrentVersionValue
        {
            get
            {
                // A null version reads as an empty string.
                return CurrentVersion != null ? CurrentVersion.ToString() : string.Empty;
            }
            set
            {
                Version outV;
                // When TryParse fails, outV is null, so text such as "abc" or "" sets
                // CurrentVersion to null. By contrast, "1.2.3" gives Version 1.2.3.
                Version.TryParse(value, out outV);

                CurrentVersion = outV;
            }
        }
        [DataMember(Name = "IconName")]
        [Display(Name = "Nazwa ikony klienta")]
        [Required]
        public string IconName
        {
            // Only null falls back to the default name; an empty string is returned as is and is
            // caught only by the Required check.
            get { return iconName == null ? "Bravinex Communicator" : iconName; }
            set
            {
                iconName = value;
            }
        }
        [Display(Name = "Nadpisz domyślną ścieżkę zapisu plików")]
        [DataMember]
        public string CustomFileSavePath { get; set; }
    }

    [DataContract]
    public class GlobalAdministration : SettingBase
    {
        /// <summary>
        /// DataMember together with XmlIgnore means the key travels in service messages but is
        /// never stored in the XML file. Its length must be 6 to 30 characters when validated.
        /// </summary>
        [DataMember, System.Xml.Serialization.XmlIgnore]
        [Display(Name = "Klucz (użytkownik/hasło)")]
        [StringLength(30, MinimumLength = 6, ErrorMessage= "Hasło musi mieć odpowiednią długość ({2} - {1} (znaków))")]
        public string SecretKey { get; set; }
    }

    [DataContract]
    public class DatabaseSettings : SettingBase
    {
        [Display(Name = "Dostawca bazy danych")]
        [DataMember]
        public string DbProvider { get; set; }

        public bool IsProviderPostgre()
        {
            // Compares case-insensitively through ToLower, so "PostgreSQL" gives true and
            // "postgres" gives false. A null DbProvider gives false because null is not equal to
            // the literal.
            return DbProvider?.ToLower() == "postgresql";
        }
    }

    [DataContract]
    public class CalendarSettings : SettingBase
    {
        private TimeSpan workingHoursStart;
        private TimeSpan workingHoursEnd;

        public CalendarSettings()
        {
            // Defaults are 08:00 and 16:00.
            WorkingHoursStart = TimeSpan.FromHours(8);
            WorkingHoursEnd = TimeSpan.FromHours(16);
        }
        /// <summary>
        /// The TimeSpan is XmlIgnore; the file instead stores tick counts under the element name
        /// WorkingHoursStart. For example, 8 hours is written as 288000000000.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [DataMember]
        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = @"{0:hh\:mm}")]
        [RegularExpression("((([0-1][0-9])|(2[0-3]))(:[0-5][0-9])(:[0-5][0-9])?)", ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu (00:00 - 23:59)")]
        [Display(Name = "Początek dnia pracy [gg:mm:ss]")]
        public TimeSpan WorkingHoursStart
        {
            get { return workingHoursStart; }
            set { workingHoursStart = value; }
        }

        [System.Xml.Serialization.XmlElement("WorkingHoursStart")]
        public long WorkingHoursStartTicks
        {
            get { return workingHoursStart.Ticks; }
            // Rebuilds the span from raw ticks when XmlSerializer reads the element.
            set { workingHoursStart = new TimeSpan(value); }
        }
        [System.Xml.Serialization.XmlIgnore]
        [DataMember]
        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = @"{0:hh\:mm}")]
        [RegularExpression("((([0-1][0-9])|(2[0-3]))(:[0-5][0-9])(:[0-5][0-9])?)", ErrorMessage = "Wprowadź wartość z obsługiwanego zakresu (00:00 - 23:59)")]
        [Display(Name = "Koniec dnia pracy [gg:mm:ss]")]
        public TimeSpan WorkingHoursEnd
        {
            get { return workingHoursEnd; }
            set { workingHoursEnd = value; }
        }

        [System.Xml.Serialization.XmlElement("WorkingHoursEnd")]
        public long WorkingHoursEndTicks
        {
            get { return workingHoursEnd.Ticks; }
            // Pairs with WorkingHoursEnd the same way the start-time properties do.
            set { workingHoursEnd = new TimeSpan(value); }
        }
    }

    /// <summary>
    /// All the server's settings, saved to and read from one XML file. A new object has every
    /// group set to its defaults, so no group is ever null.
    /// </summary>
    [DataContract]
    public class Settings
    {
        public Settings()
        {
            // XmlSerializer runs this constructor before reading, so any group element missing
            // from the file keeps these defaults.
            ServerSettings = new ServerSettings();
            GeneralSettings = new GeneralSettings();
            ArchivizationSettings = new ArchivizationSettings();
            LicenseSettings = new LicenseSettings();
            ClientSettings = new ClientSettings();
            EMailSettings = new EMailSettings();
            CalendarSettings = new CalendarSettings();
            GlobalAdministration = new GlobalAdministration();
            DatabaseSettings = new DatabaseSettings();
            DataSourcesSettings = new DataSourcesSettings();
            SynchronizationSettings = new SynchronizationSettings();
            VideoSettings = new VideoSettings();
        }

        [DataMember]
        public ServerSettings ServerSettings { get; set; }
        [DataMember]
        public GeneralSettings GeneralSettings { get; set; }
        [DataMember]
        public ArchivizationSettings ArchivizationSettings { get; set; }
        [DataMember]
        public LicenseSettings LicenseSettings { get; set; }
        [DataMember]
        public ClientSettings ClientSettings { get; set; }
        [DataMember]
        public EMailSettings EMailSettings { get; set; }
        [DataMember]
        public CalendarSettings CalendarSettings { get; set; }
        [DataMember]
        public GlobalAdministration GlobalAdministration { get; set; }
        [DataMember]
        public DatabaseSettings DatabaseSettings { get; set; }
        [DataMember]
        public DataSourcesSettings DataSourcesSettings { get; set; }
        [DataMember]
        public SynchronizationSettings SynchronizationSettings { get; set; }
        [DataMember]
        public VideoSettings VideoSettings { get; set; }
    }
}
