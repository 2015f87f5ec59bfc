namespace Bravinex.Conferencing.Common.Model
{
    /// <summary>
    /// Where the conference server listens: the host it is reached at and its port.
    /// </summary>
    public class ConnectionParameters
    {
        public ConnectionParameters(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; private set; }

        public int Port { get; private set; }
    }
}
