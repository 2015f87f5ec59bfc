using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Server.Model.Setting;
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace Bravinex.Communicator.Server
{
    /// <summary>
    /// Keeps the files users send each other, each under the id of its download ticket, in the
    /// folder Files of the server's data; a file nobody touched for the time the settings allow is
    /// deleted.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServiceFileTransfer : IServiceFileTransfer
    {
        private readonly SettingsManager settingsManager;
        private readonly string folder;
        private readonly Timer cleanup;

        public ServiceFileTransfer(SettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
            folder = Path.Combine(ServerData.GetPath(), "Files");
            Directory.CreateDirectory(folder);
            cleanup = new Timer(_ => DeleteOldFiles(), null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        public RemoteFileInfo DownloadFile(DownloadRequest request)
        {
            var file = Directory.GetFiles(folder, request.FileId + "_*").FirstOrDefault();
            if (file == null)
            {
                throw new FaultException("Plik nie istnieje.", new FaultCode("FileNotFound"));
            }
            File.SetLastAccessTimeUtc(file, DateTime.UtcNow);
            var stream = File.OpenRead(file);
            return new RemoteFileInfo
            {
                FileId = request.FileId,
                FileName = Path.GetFileName(file).Substring(request.FileId.ToString().Length + 1),
                Length = stream.Length,
                FileByteStream = stream,
            };
        }

        /// <summary>
        /// Refuses a file above the size the settings allow.
        /// </summary>
        public void UploadFile(RemoteFileInfo request)
        {
            var limit = settingsManager.Settings.GeneralSettings.MaxUploadSizeMegabytes * 1024L * 1024L;
            if (limit > 0 && request.Length > limit)
            {
                throw new FaultException("Plik jest za duży.", new FaultCode("FileTooLarge"));
            }
            using (request)
            using (var file = File.Create(Path.Combine(folder, request.FileId + "_" + Path.GetFileName(request.FileName))))
            {
                request.FileByteStream.CopyTo(file);
            }
        }

        private void DeleteOldFiles()
        {
            var limit = DateTime.UtcNow.AddMinutes(-settingsManager.Settings.GeneralSettings.MaxFileInactiveTimeBeforeDeleteMinutes);
            foreach (var file in new DirectoryInfo(folder).GetFiles().Where(f => f.LastAccessTimeUtc < limit && f.LastWriteTimeUtc < limit))
            {
                try
                {
                    file.Delete();
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
