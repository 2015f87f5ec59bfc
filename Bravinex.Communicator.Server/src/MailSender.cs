using Bravinex.Communicator.Common.DTO;
using System.Net;
using System.Net.Mail;

namespace Bravinex.Communicator.Server
{
    /// <summary>
    /// Sends mail through the SMTP server the e-mail settings name, from their sender, with their
    /// hidden recipients added.
    /// </summary>
    public class MailSender
    {
        private readonly EMailSettings settings;

        public MailSender(EMailSettings settings)
        {
            this.settings = settings;
        }

        public void SendMail(string to, string title, string content)
        {
            using (var message = new MailMessage(new MailAddress(settings.SenderAddress, settings.SenderName), new MailAddress(to)))
            using (var client = new SmtpClient(settings.Host, settings.Port) { EnableSsl = settings.EnableSSL })
            {
                message.Subject = title;
                message.Body = content;
                message.IsBodyHtml = true;
                if (!string.IsNullOrWhiteSpace(settings.CCAddresses))
                {
                    message.Bcc.Add(settings.CCAddresses);
                }
                if (!string.IsNullOrEmpty(settings.UserName))
                {
                    client.Credentials = new NetworkCredential(settings.UserName, settings.Password);
                }
                client.Send(message);
            }
        }
    }

    /// <summary>
    /// The texts of the mails the server sends.
    /// </summary>
    public static class MailingStrings
    {
        public const string TestTitle = "Bravinex Communicator - wiadomość testowa";
        public const string TestContent = "Ta wiadomość potwierdza, że ustawienia poczty serwera Bravinex Communicator działają.";
        public const string NewUserTitle = "Bravinex Communicator - nowe konto";
        public const string EditUserTitle = "Bravinex Communicator - zmiana konta";
    }
}
