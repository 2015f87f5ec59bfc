using Bravinex.Communicator.Common.FileTransferReference;
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Infrastructure.Model.Files
{
    /// <summary>
    /// Moves files through the server's file transfer service: an upload keeps the file there
    /// under a new id (the one a download ticket names), a download writes it into the download
    /// folder. Progress is reported as (bytes done, bytes in all), from the transfer's thread.
    /// Each transfer has a channel of its own, closed after it.
    /// </summary>
    public class FileTransfer
    {
        private const int BufferSize = 64 * 1024;

        private readonly Func<IServiceFileTransfer> client;

        public FileTransfer(Func<IServiceFileTransfer> client, string downloadPath)
        {
            this.client = client;
            this.DownloadPath = downloadPath;
        }

        /// <summary>
        /// The folder downloads are written to.
        /// </summary>
        public string DownloadPath { get; private set; }

        /// <summary>
        /// Sends the file and returns the id the service keeps it under. Cancelling stops reading
        /// the file, which fails the call.
        /// </summary>
        public Task<Guid> Upload(string filePath, Action<long, long> progress, CancellationToken cancellation)
        {
            return Task.Run(() =>
            {
                var fileId = Guid.NewGuid();
                var client = this.client();
                try
                {
                    using (var file = File.OpenRead(filePath))
                    using (var stream = new ProgressStream(file, progress, cancellation))
                    {
                        client.UploadFile(new RemoteFileInfo(fileId, Path.GetFileName(filePath), file.Length, stream));
                    }
                }
                finally
                {
                    ((ICommunicationObject)client).Abort();
                }

                return fileId;
            });
        }

        /// <summary>
        /// Writes the file with the id into the download folder under the name, replacing a file
        /// of that name, and returns its path. A file not completely written is deleted.
        /// </summary>
        public Task<string> Download(Guid fileId, string fileName, Action<long, long> progress, CancellationToken cancellation)
        {
            return Task.Run(() =>
            {
                var client = this.client();
                try
                {
                    var remote = client.DownloadFile(new DownloadRequest(fileId));
                    Directory.CreateDirectory(this.DownloadPath);
                    var path = Path.Combine(this.DownloadPath, fileName);
                    try
                    {
                        using (var source = remote.FileByteStream)
                        using (var target = File.Create(path))
                        {
                            var buffer = new byte[BufferSize];
                            long done = 0;
                            int read;
                            progress(done, remote.Length);
                            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                cancellation.ThrowIfCancellationRequested();
                                target.Write(buffer, 0, read);
                                done += read;
                                progress(done, remote.Length);
                            }
                        }
                    }
                    catch
                    {
                        File.Delete(path);
                        throw;
                    }

                    return path;
                }
                finally
                {
                    ((ICommunicationObject)client).Abort();
                }
            });
        }

        /// <summary>
        /// The file read through it as the service's channel sends it, reporting each read.
        /// </summary>
        private class ProgressStream : Stream
        {
            private readonly Stream inner;
            private readonly Action<long, long> progress;
            private readonly CancellationToken cancellation;

            public ProgressStream(Stream inner, Action<long, long> progress, CancellationToken cancellation)
            {
                this.inner = inner;
                this.progress = progress;
                this.cancellation = cancellation;
            }

            public override bool CanRead => true;

            public override bool CanSeek => false;

            public override bool CanWrite => false;

            public override long Length => this.inner.Length;

            public override long Position
            {
                get { return this.inner.Position; }
                set { throw new NotSupportedException(); }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                this.cancellation.ThrowIfCancellationRequested();
                var read = this.inner.Read(buffer, offset, count);
                this.progress(this.inner.Position, this.inner.Length);
                return read;
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();

            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
