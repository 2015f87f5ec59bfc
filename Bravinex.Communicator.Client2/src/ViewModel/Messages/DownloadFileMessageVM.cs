/*
 * Wraps a DownloadFileMessage model for display and exposes commands to start, stop and open a
 * download. Most properties read straight from the model. The constructor subscribes to the
 * model's PropertyChanged, and OnPropertyChanged re-raises the matching view-model properties and
 * refreshes command availability. Failures of the download dialog surface through Error rather
 * than escaping the command.
 */
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Controls;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Bravinex.Communicator.Common.Tools;
using System;
using System.IO;
using System.Linq;
using Prism.Commands;
using Bravinex.Communicator.Client2.Views.Controls;
using System.Windows.Media;
using System.Diagnostics;
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Media;
using Bravinex.Communicator.Client2.ViewModel.Notification;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Messages
{
    public class DownloadFileMessageVM : MessageVM
    {
        private DownloadFileMessage model;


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

        /// <summary>
        /// Completion is taken from progress reaching exactly 100, not from a separate model flag.
        /// </summary>
        public bool DownloadCompleted
        {
            get { return model.CurrentProgress == 100; }
        }

        public bool DownloadingFile
        {
            get{ return model.DownloadingFile; }
        }

        public string FileName
        {
            get { return model.FileName; }
        }

        public bool Failed
        {
            get { return model.Failed; }
        }

        public string FileSize
        {
            // A size of 0 is shown as "---" instead of a formatted size. The value is re-raised on
            // every progress change so the text refreshes.
            get { return model.FileSize != 0 ? FileTools.UserReadableFileSize(model.FileSize) : "---"; }
        }

        public DefaulErrorInfo Error { get { return error; } set{ SetProperty(ref error, value); } }

        public DelegateCommand DownloadFileDialogCommand { get; set; }

        public DelegateCommand<bool?> OpenDirectoryCommand { get; set; }

        public DelegateCommand StopDownloadFileCommand { get; private set; }

        public DownloadFileMessageVM(DownloadFileMessage message, UserService service) : base(message, service)
        {
            model = message;
            // DelegateCommand takes an Action, so this async lambda runs as async void. The
            // try/catch is therefore the only place a dialog exception is caught, and a null
            // exception message falls back to a fixed marker.
            DownloadFileDialogCommand = new DelegateCommand(async () =>
            {
                try
                {
                    await model.DownloadFileDialog();
                }
                catch (Exception ex)
                {
                    Error = new DefaulErrorInfo(InfoType.Error, ex.Message ?? "!?");
                }
            }, model.CanDownloadFileDialog);
            // Stopping is enabled only while the model reports a running download.
            // OnPropertyChanged re-queries it whenever DownloadingFile changes.
            StopDownloadFileCommand = new DelegateCommand(model.StopDownloadingFile, () => model.DownloadingFile);
            // The parameter picks the mode. False selects the file in an Explorer window, while
            // true or null take the other branch, which passes the path with a different Explorer
            // switch and must first pass the stricter extension check.
            OpenDirectoryCommand = new DelegateCommand<bool?>(
                (bool? openDirectly) =>
                    {
                        OpenDirectory(openDirectly);
                    },
                (bool? openDirectly) =>
                    {
                        return CanOpenDirectory(openDirectly);
                    });

            model.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Both modes require the file at FilePath combined with FileName to exist, and the
        /// download to be complete and not failed.
        /// </summary>
        private bool CanOpenDirectory(bool? openDirectly = false)
        {
            if (openDirectly == false)
            {
                if (!File.Exists(Path.Combine(model.FilePath, FileName)))
                {
                    return false;
                }
                return DownloadCompleted && !Failed;

            }
            else
            {
                try
                {
                    if (!File.Exists(Path.Combine(model.FilePath, FileName)))
                    {
                        return false;
                    }

                    var ext = new FileInfo(Path.Combine(model.FilePath, FileName))?.Extension;
                    // The direct mode also rejects executable-type files. An extension that
                    // contains exe, bat or jar anywhere fails, and so does one that, with the dot
                    // trimmed and lowercased, exactly matches a listed script or shortcut type.
                    // For example, ".PS1" becomes "ps1" and is rejected.
                    return DownloadCompleted && !Failed && (ext == null || !(new[] { "exe", "bat", "jar" }.Any((ext_) => ext.ToLowerInvariant().Contains(ext_))
                        || new[] { "cmd", "com", "scr", "pif", "msi", "msp", "msc", "vbs", "vbe", "js", "jse", "wsf", "wsh", "ps1", "hta", "cpl", "lnk", "reg", "scf", "inf", "url", "application", "appref-ms", "gadget" }.Contains(ext.TrimStart('.').ToLowerInvariant())));
                }
                catch
                {
                    // Any exception from the path or file checks, such as one raised for an
                    // invalid path, disables the command.
                    return false;
                }
            }

        }

        private void OpenDirectory(bool? openDirectly = false)
        {
            if (openDirectly == false)
            {
                // Forward slashes are turned into backslashes so Explorer gets a Windows path. The
                // quotes keep a path with spaces together as one argument.
                String args = "/select, \"" + Path.Combine(model.FilePath, FileName).Replace('/', '\\') + "\"";
                Process.Start("explorer.exe", args);
            }
            else
            {
                String args = "/object , \"" + Path.Combine(model.FilePath, FileName).Replace('/', '\\') + "\"";
                Process.Start("explorer.exe", args);
            }

        }

        /// <summary>
        /// True whenever no download is running and progress is not 100, which also covers a
        /// download that has not started.
        /// </summary>
        public bool Canceled => !model.DownloadingFile && !(model.CurrentProgress == 100);


        /// <summary>
        /// Maps model property names to view-model notifications; any other name is ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentProgress")
            {
                RaisePropertyChanged(nameof(CurrentProgress));
                RaisePropertyChanged(nameof(FileSize));
                // Commands that depend on completion are re-queried only once progress hits 100,
                // since CanOpenDirectory and the dialog's check read that state.
                if (CurrentProgress == 100)
                {
                    OpenDirectoryCommand.RaiseCanExecuteChanged();
                    DownloadFileDialogCommand.RaiseCanExecuteChanged();
                }
            }
            else if (e.PropertyName == "DownloadingFile")
            {
                // Both the start and stop commands depend on whether a download is running, so
                // both are re-queried.
                StopDownloadFileCommand.RaiseCanExecuteChanged();
                DownloadFileDialogCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(DownloadingFile));
            }
            else if (e.PropertyName == "Failed")
            {
                RaisePropertyChanged(nameof(Failed));
            }
        }
    }
}
