// Stand-in for the remote authentication service (a sign-in service of another domain): answers
// the client's HTTPS requests on 127.0.0.1 and refuses each, as it holds no key the server's
// TokenValidator accepts; the client then reports that it could not authenticate.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace RemoteAuthenticationService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var certificate = new X509Certificate2(args[1], args.Length > 2 ? args[2] : "");
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Answer(client, certificate));
            }
        }

        private static void Answer(TcpClient client, X509Certificate2 certificate)
        {
            using (client)
            using (var tls = new SslStream(client.GetStream()))
            {
                try
                {
                    tls.AuthenticateAsServer(certificate);
                    var reader = new StreamReader(tls, Encoding.ASCII);
                    var request = reader.ReadLine();
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    Console.WriteLine(request);
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 401 Unauthorized\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    tls.Write(answer, 0, answer.Length);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
