/*
 * Listens for TCP connections on all local addresses at the configured port and passes each
 * accepted client to the subclass. Start and Stop are guarded by IsRunning. Start calls OnStart,
 * starts the listener and begins the accept loop; Stop cancels the token, stops the listener and
 * calls OnStopped.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bravinex.Conferencing.Common.Model;
using Bravinex.Conferencing.Common.Tools;
using Bravinex.Conferencing.Server.Service;

namespace Bravinex.Conferencing.Server
{
    public abstract class TcpServer : IDisposable
    {
        TcpListener listenner;
        CancellationTokenSource cancellationSource;

        protected abstract void OnClientConnected(TcpClient client);

        protected abstract void OnStart();

        protected abstract void OnStopped();

        public TcpServer(ConnectionParameters connection)
        {
            listenner = new TcpListener(IPAddress.Any, connection.Port);
            cancellationSource = new CancellationTokenSource();
        }
         
        public bool IsRunning { get; private set; }

        public virtual void Dispose()
        {
            Stop();
        }

        public void Start()
        {
            if (IsRunning) return;

            // After a Stop the old source stays cancelled, so a new one is created for the restart
            // to accept clients again.
            if (cancellationSource.IsCancellationRequested)
                cancellationSource = new CancellationTokenSource();

            OnStart();
            listenner.Start();

            // The accept loop is started without being awaited.
            AcceptClients(GetCancellationToken());
            IsRunning = true;
        }

        public void Stop()
        {
            if (!IsRunning) return;

            cancellationSource.Cancel();
            listenner.Stop();
            OnStopped();
            IsRunning = false;
        }

        protected CancellationToken GetCancellationToken()
        {
            return cancellationSource.Token;
        }

        private async Task AcceptClients(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Errors from accepting or from OnClientConnected are swallowed, and the loop
                    // keeps going until the token is cancelled.
                    OnClientConnected(await Task.Run(listenner.AcceptTcpClientAsync, cancellationToken));
                }
                catch { }
            }
        }
    }
}
