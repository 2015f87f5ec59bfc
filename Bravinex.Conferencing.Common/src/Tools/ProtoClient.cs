using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bravinex.Conferencing.Common.Abstract;
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Tools
{
    /// <summary>
    /// Sends and receives messages of type T over one TCP connection, each as a protobuf-net
    /// message with a length prefix. A failed send or a closed peer leaves the client
    /// disconnected instead of throwing; Receive gives null when nothing arrives in time.
    /// </summary>
    public class ProtoClient<T> : IMsgAsyncDispatcher<T> where T : class
    {
        private const int ReceiveTimeoutMs = 100;
        private readonly TcpClient tcpClient;
        private readonly object sendLock = new object();
        private bool connected = true;

        public ProtoClient(TcpClient tcpClient)
        {
            this.tcpClient = tcpClient;
            tcpClient.NoDelay = true;
            Stream = new MeasuredStream(tcpClient.GetStream());
        }

        /// <summary>
        /// The connection's stream, counting the bytes and the time of the last message.
        /// </summary>
        public MeasuredStream Stream { get; private set; }

        public bool IsConnected => connected && tcpClient.Connected;

        public bool CanSendWithoutBlocking => IsConnected && tcpClient.Client.Poll(0, SelectMode.SelectWrite);

        /// <summary>
        /// Returns the bytes written, 0 when the connection is lost.
        /// </summary>
        public int Send(T data)
        {
            var bytes = Serialize(data);
            lock (sendLock)
            {
                try
                {
                    Stream.Write(bytes, 0, bytes.Length);
                    return bytes.Length;
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
                {
                    connected = false;
                    return 0;
                }
            }
        }

        /// <summary>
        /// Sends only when the socket takes the message at once; otherwise 0 and nothing is sent.
        /// </summary>
        public int TrySend(T data)
        {
            return CanSendWithoutBlocking ? Send(data) : 0;
        }

        public Task SendAsync(T data, CancellationToken cancellation)
        {
            return Task.Run(() => Send(data), cancellation);
        }

        /// <summary>
        /// Waits up to 100 ms for a message to start and then reads all of it.
        /// </summary>
        public T Receive()
        {
            return Read(ReceiveTimeoutMs * 1000);
        }

        /// <summary>
        /// Reads a message only when one has already started to arrive.
        /// </summary>
        public T TryReceive()
        {
            return Read(0);
        }

        public Task<T> ReceiveAsync(CancellationToken cancellation)
        {
            return Task.Run(() =>
            {
                T data;
                while ((data = Receive()) == null && IsConnected)
                {
                    cancellation.ThrowIfCancellationRequested();
                }
                return data;
            }, cancellation);
        }

        public void Disconnect()
        {
            connected = false;
            tcpClient.Close();
        }

        public void Dispose()
        {
            Disconnect();
        }

        private T Read(int waitMicroseconds)
        {
            if (!IsConnected)
            {
                return null;
            }
            try
            {
                if (!tcpClient.Client.Poll(waitMicroseconds, SelectMode.SelectRead))
                {
                    return null;
                }
                if (tcpClient.Available == 0)
                {
                    // Readable with nothing to read: the peer closed the connection.
                    connected = false;
                    return null;
                }
                return Serializer.DeserializeWithLengthPrefix<T>(Stream, PrefixStyle.Base128, 1);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException || e is EndOfStreamException)
            {
                connected = false;
                return null;
            }
        }

        private static byte[] Serialize(T data)
        {
            using (var buffer = new MemoryStream())
            {
                Serializer.SerializeWithLengthPrefix(buffer, data, PrefixStyle.Base128, 1);
                return buffer.ToArray();
            }
        }
    }

    /// <summary>
    /// Passes reads and writes on to the connection's stream and keeps its statistics.
    /// </summary>
    public class MeasuredStream : Stream
    {
        private readonly Stream inner;

        public MeasuredStream(Stream inner)
        {
            this.inner = inner;
            Stats = new ConnectionStats();
        }

        public ConnectionStats Stats { get; private set; }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = inner.Read(buffer, offset, count);
            Stats.RegisterDownload(read);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            inner.Write(buffer, offset, count);
            Stats.RegisterUpload(count);
        }

        public override void Flush() => inner.Flush();
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
