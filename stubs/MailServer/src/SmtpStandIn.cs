// Stand-in for the mail server (SMTP) the server's e-mail settings name: receives mail on
// 127.0.0.1 and keeps each message, as sent, in a list and, when a folder is given, as a .eml file.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MailServer
{
    /// <summary>
    /// An SMTP receiver with the commands a plain SmtpClient sends (no TLS, no authentication).
    /// </summary>
    public sealed class SmtpStandIn : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string folder;

        public SmtpStandIn(int port, string folder = null)
        {
            this.folder = folder;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Accept);
        }

        /// <summary>The messages received: sender, recipients and the data as sent.</summary>
        public ConcurrentQueue<ReceivedMail> Received { get; } = new ConcurrentQueue<ReceivedMail>();

        public static void Main(string[] args)
        {
            using (new SmtpStandIn(int.Parse(args[0]), args.Length > 1 ? args[1] : "."))
            {
                Console.WriteLine("SMTP stand-in on 127.0.0.1:" + args[0] + "; Enter stops it.");
                Console.ReadLine();
            }
        }

        public void Dispose() => listener.Stop();

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
            using (var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                var mail = new ReceivedMail();
                writer.WriteLine("220 localhost SMTP stand-in");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                    switch (command)
                    {
                        case "EHLO":
                        case "HELO":
                            writer.WriteLine("250 localhost");
                            break;
                        case "MAIL":
                            mail = new ReceivedMail { From = Address(line) };
                            writer.WriteLine("250 OK");
                            break;
                        case "RCPT":
                            mail.To.Add(Address(line));
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            }
                            mail.Data = data.ToString();
                            Keep(mail);
                            writer.WriteLine("250 OK");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        case "RSET":
                            mail = new ReceivedMail();
                            writer.WriteLine("250 OK");
                            break;
                        case "NOOP":
                            writer.WriteLine("250 OK");
                            break;
                        default:
                            writer.WriteLine("502 Command not implemented");
                            break;
                    }
                }
            }
        }

        private static string Address(string line)
        {
            var start = line.IndexOf('<');
            var end = line.IndexOf('>');
            return start >= 0 && end > start ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        private void Keep(ReceivedMail mail)
        {
            Received.Enqueue(mail);
            if (folder != null)
            {
                File.WriteAllText(Path.Combine(folder, DateTime.UtcNow.Ticks + ".eml"), mail.Data);
            }
        }
    }

    public class ReceivedMail
    {
        public string From { get; set; }
        public System.Collections.Generic.List<string> To { get; } = new System.Collections.Generic.List<string>();
        public string Data { get; set; }
    }
}
