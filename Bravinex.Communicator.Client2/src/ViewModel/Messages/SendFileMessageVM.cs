/*
 * Wraps a SendFileMessage model to show an upload's progress, outcome and errors. Display values
 * are read from the model on demand. The constructor subscribes to the model's PropertyChanged,
 * and OnPropertyChanged turns its notifications into view-model ones, refreshes the stop command
 * and converts failure text into Error.
 */
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Controls;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Bravinex.Communicator.Common.Tools;
using System.IO;
using Prism.Commands;
using Bravinex.Communicator.Client2.Views.Controls;
using System.Windows.Media;
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Media;
using Bravinex.Communicator.Client2.ViewModel.Notification;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Messages
{
    public class SendFileMessageVM : MessageVM
    {
        private SendFileMessage model;
        private DefaulErrorInfo error;

        public ImageSource FileIcon
        {
            get
            {
                return model.FileIcon;
            }
        }

        public int CurrentProgress
        {
            get { return model.CurrentProgress; }
        }

        public string FileName
        {
            // Only the file-name part of the stored path is shown, so C:\docs\a.txt gives a.txt.
            get { return Path.GetFileName(model.FilePath); }
        }

        public string FileSize
        {
            get { return FileTools.UserReadableFileSize(model.FileSize); }
        }

        public DefaulErrorInfo Error { get { return error; } set { SetProperty(ref error, value); } }

        public DelegateCommand StopFileUploadCommand { get; }

        public SendFileMessageVM(SendFileMessage message, UserService service) : base(message, service)
        {
            model = message;
            // Stopping is allowed only while SendingFile is true.
            StopFileUploadCommand = new DelegateCommand(model.StopSendingFile, () => model.SendingFile);
            model.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Success and Failed are both false while sending. Once sending ends, exactly one of them
        /// is true, decided by IsFileSended.
        /// </summary>
        public bool Success => !model.SendingFile && model.IsFileSended;

        public bool Failed => !model.SendingFile && !model.IsFileSended;

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "CurrentProgress")
            {
                OnPropertyChanged(nameof(CurrentProgress));
            }
            else if(e.PropertyName == "SendingFile")
            {
                // SendingFile affects both the stop command's availability and the derived Success
                // and Failed values.
                StopFileUploadCommand.RaiseCanExecuteChanged();
                OnPropertyChanged(nameof(Success));
                OnPropertyChanged(nameof(Failed));
            }
            else if(e.PropertyName == "IsFileSended")
            {
                OnPropertyChanged(nameof(Success));
                OnPropertyChanged(nameof(Failed));
            }
            else if(e.PropertyName == "FailedMessage")
            {
                // A failure message from the model becomes an error info for the view; no property
                // notification is raised for this case.
                this.Error = new DefaulErrorInfo(InfoType.Error, model.FailedMessage);
                return;
            }
        }
    }
}
