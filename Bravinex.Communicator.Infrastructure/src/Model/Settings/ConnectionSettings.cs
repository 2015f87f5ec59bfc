using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Serialization;

namespace Bravinex.Communicator.Infrastructure.Model.Settings
{
    /// <summary>
    /// Where the server is and who logs in to it. ServiceAddress is "host:port" of the messenger
    /// (the server's MainPort); the other addresses are built from it. The password is held in
    /// the clear in memory and written to the file only encrypted for the current Windows user.
    /// </summary>
    public class ConnectionSettings
    {
        /// <summary>
        /// The address of a server on this machine with the shipped ports.
        /// </summary>
        public const string DefaultServiceAddress = "localhost:8001";

        private const int SearchTimeoutMs = 1000;

        /// <summary>
        /// The password kept in memory while a save leaves it out of the file.
        /// </summary>
        private string passwordBeforeSave;

        public ConnectionSettings()
        {
            this.LoadDefaults();
        }

        public string ServiceAddress { get; set; }

        public int DownloadPort { get; set; }

        public int ConferencePort { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// The saved password in the clear, as the login sends it.
        /// </summary>
        [XmlIgnore]
        public string EncPassword { get; set; }

        /// <summary>
        /// The same password as EncPassword.
        /// </summary>
        [XmlIgnore]
        public string Password => this.EncPassword;

        /// <summary>
        /// EncPassword as the file holds it: encrypted with DPAPI for the current user, in Base64;
        /// empty when there is no password. A value that cannot be decrypted (a file from another
        /// account) reads as no password.
        /// </summary>
        [XmlElement("EncPassword")]
        public string ProtectedPassword
        {
            get
            {
                if (string.IsNullOrEmpty(this.EncPassword))
                {
                    return string.Empty;
                }

                var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(this.EncPassword), null, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(data);
            }

            set
            {
                try
                {
                    this.EncPassword = string.IsNullOrEmpty(value)
                        ? string.Empty
                        : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
                }
                catch (Exception e) when (e is CryptographicException || e is FormatException)
                {
                    this.EncPassword = string.Empty;
                }
            }
        }

        /// <summary>
        /// The user's wish to keep the password in the file between sessions.
        /// </summary>
        public bool SaveCredentials { get; set; }

        /// <summary>
        /// False when the server forbids keeping credentials (ClientSettings.DisableSavingCredentials).
        /// </summary>
        public bool CanSaveCredentials { get; set; }

        /// <summary>
        /// True: log in with UserName and EncPassword; false: with the Windows account.
        /// </summary>
        public bool ManualAuthentication { get; set; }

        /// <summary>
        /// The certificate the connection may be forced to use; not kept in the file.
        /// </summary>
        [XmlIgnore]
        public X509Certificate2 ClientCertificate { get; set; }

        /// <summary>
        /// The addresses the last SearchServer found answering.
        /// </summary>
        [XmlIgnore]
        public List<string> FoundAdresses { get; set; }

        [XmlIgnore]
        public ConnectionTestedStatus ConnectionStatus { get; set; }

        /// <summary>
        /// The host part of ServiceAddress, which the conference server is reached on too.
        /// </summary>
        [XmlIgnore]
        public string ServiceName => this.ServiceAddress?.Split(':')[0];

        /// <summary>
        /// The messenger's address for a login with user name and password.
        /// </summary>
        [XmlIgnore]
        public string FullServiceAddress => $"net.tcp://{this.ServiceAddress}/CallbackService";

        /// <summary>
        /// The messenger's address for a login with the Windows account.
        /// </summary>
        [XmlIgnore]
        public string FullServiceAddressWinAuth => $"net.tcp://{this.ServiceAddress}/CallbackServiceWin";

        /// <summary>
        /// The file transfer service: the server's host on its DownloadPort, ending with a slash as
        /// the server opens it.
        /// </summary>
        [XmlIgnore]
        public string FullServiceDownloadAddress => $"net.tcp://{this.ServiceName}:{this.DownloadPort}/";

        public void LoadDefaults()
        {
            this.ServiceAddress = DefaultServiceAddress;
            this.DownloadPort = 8002;
            this.ConferencePort = 8004;
            this.UserName = string.Empty;
            this.EncPassword = string.Empty;
            this.SaveCredentials = true;
            this.CanSaveCredentials = true;
            this.ManualAuthentication = false;
            this.FoundAdresses = new List<string>();
            this.ConnectionStatus = ConnectionTestedStatus.NoTested;
        }

        /// <summary>
        /// Called before the settings are written: the password is left out of the file when the
        /// server forbids keeping credentials or the user does not want it kept.
        /// </summary>
        public void OnSave(bool disableSavingCredentials)
        {
            this.passwordBeforeSave = this.EncPassword;
            if (disableSavingCredentials || !this.SaveCredentials)
            {
                this.EncPassword = string.Empty;
            }
        }

        /// <summary>
        /// Called after the settings are written: the session keeps the password OnSave left out.
        /// </summary>
        public void AfterSave(bool disableSavingCredentials)
        {
            this.EncPassword = this.passwordBeforeSave;
            this.passwordBeforeSave = null;
        }

        /// <summary>
        /// Looks for a messenger answering on the configured address and on this machine's default
        /// one (a TCP connection within a second); the ones that answer go to FoundAdresses, and
        /// when no address is configured the first of them becomes ServiceAddress. Blocks while
        /// it looks.
        /// </summary>
        public void SearchServer()
        {
            var candidates = new[] { this.ServiceAddress, DefaultServiceAddress }
                .Where(a => !string.IsNullOrWhiteSpace(a))
                .Distinct(StringComparer.OrdinalIgnoreCase);

            this.FoundAdresses = candidates.Where(Answers).ToList();

            if (string.IsNullOrWhiteSpace(this.ServiceAddress))
            {
                this.ServiceAddress = this.FoundAdresses.FirstOrDefault();
            }
        }

        private static bool Answers(string address)
        {
            if (!Uri.TryCreate($"net.tcp://{address}/", UriKind.Absolute, out var uri))
            {
                return false;
            }

            using (var client = new System.Net.Sockets.TcpClient())
            {
                try
                {
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(SearchTimeoutMs) && client.Connected;
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
        }
    }
}
