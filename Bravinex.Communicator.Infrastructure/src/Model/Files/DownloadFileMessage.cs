using Bravinex.Communicator.Common.DTO;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Bravinex.Communicator.Infrastructure.Model.Files
{
    /// <summary>
    /// A file offered in a conversation (a download ticket), shown as a message the user can
    /// download into the download folder. Raises CurrentProgress, DownloadingFile and Failed.
    /// </summary>
    public class DownloadFileMessage : Message
    {
        private readonly FileTransfer transfer;
        private CancellationTokenSource cancellation;
        private int currentProgress;
        private bool downloadingFile;
        private bool failed;

        public DownloadFileMessage(FileTransfer transfer, DownloadTicket ticket, string downloadPath)
        {
            this.transfer = transfer;
            this.MessageId = ticket.MessageId;
            this.AuthorId = ticket.AuthorId;
            this.Date = ticket.Date;
            this.Status = ticket.Status;
            this.IsMine = ticket.IsMine;
            this.TimeShort = ticket.TimeShort;
            this.Text = ticket.FileName;
            this.DownloadTicketId = ticket.DownloadTicketId;
            this.FileName = ticket.FileName;
            this.FilePath = downloadPath;
        }

        public Guid DownloadTicketId { get; private set; }

        public string FileName { get; private set; }

        /// <summary>
        /// The folder the file is downloaded to.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Bytes of the file; 0 until a download has started.
        /// </summary>
        public long FileSize { get; private set; }

        public ImageSource FileIcon
        {
            get { return SendFileMessage.GetFileIcon(Path.Combine(this.FilePath, this.FileName)); }
        }

        /// <summary>
        /// Percent downloaded, 0 to 100.
        /// </summary>
        public int CurrentProgress
        {
            get { return this.currentProgress; }
            private set { this.Set(ref this.currentProgress, value, nameof(this.CurrentProgress)); }
        }

        public bool DownloadingFile
        {
            get { return this.downloadingFile; }
            private set { this.Set(ref this.downloadingFile, value, nameof(this.DownloadingFile)); }
        }

        public bool Failed
        {
            get { return this.failed; }
            private set { this.Set(ref this.failed, value, nameof(this.Failed)); }
        }

        /// <summary>
        /// Not while downloading, nor once downloaded.
        /// </summary>
        public bool CanDownloadFileDialog()
        {
            return !this.DownloadingFile && this.CurrentProgress != 100;
        }

        /// <summary>
        /// Downloads the file. A failure sets Failed and is thrown on; stopping ends it quietly
        /// with the progress back at 0.
        /// </summary>
        public async Task DownloadFileDialog()
        {
            this.cancellation = new CancellationTokenSource();
            var token = this.cancellation.Token;
            this.Failed = false;
            this.CurrentProgress = 0;
            this.DownloadingFile = true;
            try
            {
                await this.transfer.Download(
                    this.DownloadTicketId,
                    this.FileName,
                    (done, length) =>
                    {
                        this.FileSize = length;
                        this.CurrentProgress = length > 0 ? (int)(done * 100 / length) : 100;
                    },
                    token);
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                this.CurrentProgress = 0;
            }
            catch (Exception)
            {
                this.Failed = true;
                throw;
            }
            finally
            {
                this.DownloadingFile = false;
            }
        }

        public void StopDownloadingFile()
        {
            this.cancellation?.Cancel();
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                this.RaisePropertyChanged(propertyName);
            }
        }
    }
}
