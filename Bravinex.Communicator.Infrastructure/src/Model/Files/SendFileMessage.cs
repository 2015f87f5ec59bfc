using Bravinex.Communicator.Common.DTO;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Bravinex.Communicator.Infrastructure.Model.Files
{
    /// <summary>
    /// A file the signed-in user sends, shown as a message while it goes up. Once it is on the
    /// server OnFileSended gives its name and id, for the download ticket the conversation gets.
    /// Raises CurrentProgress, SendingFile, IsFileSended and FailedMessage.
    /// </summary>
    public class SendFileMessage : Message
    {
        private readonly FileTransfer transfer;
        private CancellationTokenSource cancellation;
        private int currentProgress;
        private bool sendingFile;
        private bool isFileSended;
        private string failedMessage;

        public SendFileMessage(FileTransfer transfer, string filePath)
        {
            this.transfer = transfer;
            this.FilePath = filePath;
            this.Text = Path.GetFileName(filePath);
            this.Date = DateTime.Now;
            this.IsMine = true;
        }

        /// <summary>
        /// Raised with the file's name and the id the server keeps it under.
        /// </summary>
        public event Action<string, Guid> OnFileSended;

        public string FilePath { get; private set; }

        public long FileSize
        {
            get { return new FileInfo(this.FilePath).Length; }
        }

        public ImageSource FileIcon
        {
            get { return GetFileIcon(this.FilePath); }
        }

        /// <summary>
        /// Percent sent, 0 to 100.
        /// </summary>
        public int CurrentProgress
        {
            get { return this.currentProgress; }
            private set { this.Set(ref this.currentProgress, value, nameof(this.CurrentProgress)); }
        }

        public bool SendingFile
        {
            get { return this.sendingFile; }
            private set { this.Set(ref this.sendingFile, value, nameof(this.SendingFile)); }
        }

        public bool IsFileSended
        {
            get { return this.isFileSended; }
            private set { this.Set(ref this.isFileSended, value, nameof(this.IsFileSended)); }
        }

        /// <summary>
        /// Why sending failed; stays null when it was stopped.
        /// </summary>
        public string FailedMessage
        {
            get { return this.failedMessage; }
            private set { this.Set(ref this.failedMessage, value, nameof(this.FailedMessage)); }
        }

        /// <summary>
        /// Starts sending the file and returns at once.
        /// </summary>
        public async void SendFileDialogExecute()
        {
            this.cancellation = new CancellationTokenSource();
            this.SendingFile = true;
            try
            {
                var fileId = await this.transfer.Upload(
                    this.FilePath,
                    (done, length) => this.CurrentProgress = length > 0 ? (int)(done * 100 / length) : 100,
                    this.cancellation.Token);
                this.IsFileSended = true;
                this.OnFileSended?.Invoke(Path.GetFileName(this.FilePath), fileId);
            }
            catch (Exception ex)
            {
                if (!this.cancellation.IsCancellationRequested)
                {
                    this.FailedMessage = ex.Message;
                }
            }
            finally
            {
                this.SendingFile = false;
            }
        }

        public void StopSendingFile()
        {
            this.cancellation?.Cancel();
        }

        /// <summary>
        /// The icon Windows shows for the file; null while there is no such file.
        /// </summary>
        internal static ImageSource GetFileIcon(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(filePath))
            {
                var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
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
