/*
 * Backs the account page of the settings screen. It builds the displayed user from the user
 * service's current user, offers commands to change the password and to upload or remove the
 * avatar, and reports progress and outcome through the Error status. Every command's CanExecute
 * includes !InProgress. Each handler sets InProgress at its start and clears it when it finishes,
 * so the buttons stay disabled while one operation runs. After a successful avatar change, the
 * object returned by GetMyself is updated, so later CanExecute checks see the new image state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Bravinex.Communicator.Client2.Factories;
using Bravinex.Communicator.Client2.ViewModel.Users;
using Bravinex.Communicator.Client2.Views.Controls;
using Bravinex.Communicator.Client2.Views.User;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Service.Tools;
using Microsoft.Win32;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using Prism.Regions;

namespace Bravinex.Communicator.Client2.ViewModel.Settings
{
    public class AccountSettingsVM : SettingsVM
    {
        private UserService userService;
        private readonly ServiceClient serviceClient;
        private UserVM user;
        /// <summary>
        /// Status text shown to the user. It is reused for progress, success and failure messages,
        /// and null hides it.
        /// </summary>
        private Client2.Views.Controls.DefaulErrorInfo error;

        public UserVM User
        {
            get => user; set => SetProperty(ref user, value);
        }

        public DefaulErrorInfo Error
        {
            get => error;
            set => SetProperty(ref error, value, nameof(Error));
        }

        public DelegateCommand ChangePasswordCommand { get; private set; }

        public DelegateCommand ChangeAccountImageCommand { get; private set; }

        public DelegateCommand RemoveAccountImageCommand { get; private set; }

        bool inProgress;

        public bool InProgress
        {
            get => inProgress;
            set
            {
                // SetProperty reports whether the value changed, so the commands are re-queried
                // only on a real transition. All three CanExecute methods read InProgress, which
                // disables every button while an operation runs and re-enables them afterwards.
                if (SetProperty(ref inProgress, value))
                {
                    ChangePasswordCommand.RaiseCanExecuteChanged();
                    ChangeAccountImageCommand.RaiseCanExecuteChanged();
                    RemoveAccountImageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public AccountSettingsVM( UserService userService, ServiceClient serviceClient)
        {
            this.userService = userService;
            this.serviceClient = serviceClient;
            User = UserFactory.Instance.Create(userService.GetMyself());
            ChangePasswordCommand = new DelegateCommand(ChangePassword, CanChangePassword);
            ChangeAccountImageCommand = new DelegateCommand(ChangeAccountImage, CanChangeAccountImage);
            RemoveAccountImageCommand = new DelegateCommand(RemoveAccountImage, CanRemoveAccountImage);
            SettingsGroupName = Application.Current.Resources["MyAccount"]?.ToString();
            // The warning appears exactly when the user condition in CanChangePassword is false.
            // That is a non-local user who is either not IsITMUser or connected with Windows
            // authentication. Local users never see it.
            if(!userService.GetMyself().IsLocal)
            {
                if (!userService.GetMyself().IsITMUser || serviceClient.UseWindowsAuthentication)
                {
                    var resource = Application.Current.Resources["UserEditWarning"];
                    Error = new DefaulErrorInfo(InfoType.Warning, resource as string);
                }
            }
        }

        private bool CanRemoveAccountImage()
        {
            // Removal is offered only to local users who currently have an image.
            // RemoveAccountImage clears Image before it resets InProgress, so the re-query
            // triggered by that reset disables this command.
            return userService.GetMyself().IsLocal && userService.GetMyself().Image != null && !InProgress;
        }

        private async void RemoveAccountImage()
        {
            InProgress = true;
            var resource = Application.Current.Resources["WaitForAcountImageRemoval"] as string;
            Error = new DefaulErrorInfo(InfoType.Error, resource);
            // A null payload asks the service to remove the image. The cached user fields are
            // cleared only when the service reports success, so a failure leaves the old avatar in
            // place.
            if (await userService.ChangeAccountImageAsync(null))
            {
                resource = Application.Current.Resources["AvatarHasBeenRemoved"] as string;
                Error = new DefaulErrorInfo(InfoType.Success, resource);
                userService.GetMyself().AccountImage = null;
                userService.GetMyself().Image = null;
            }
            else
            {
                resource = Application.Current.Resources["ErrorAvatarHasBeenRemoved"] as string;
                Error = new DefaulErrorInfo(InfoType.Error, resource);
            }
            InProgress = false;
        }

        private bool CanChangeAccountImage()
        {
            return userService.GetMyself().IsLocal && !InProgress;
        }

        /// <summary>
        /// Lets the user pick an image file and rejects it if it is over the size limit or cannot
        /// be decoded. An accepted file is re-encoded and uploaded. Cancelling the dialog falls
        /// through to the final InProgress reset, and InProgress is set before the dialog opens so
        /// the buttons stay disabled while it is shown.
        /// </summary>
        private async void ChangeAccountImage()
        {
            InProgress = true;

            var fDialog = new OpenFileDialog
            {
                Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe;  *.jfif; *.png",
                Title = Application.Current.Resources["SelectAccountImage"]+" (max. 100KB)"
            };
            if (fDialog.ShowDialog(Application.Current.MainWindow) == true)
            {
                var fi = new FileInfo(fDialog.FileName);
                // The limit is 1e5 bytes: a 100,000-byte file passes, while a 100,001-byte file is
                // rejected before any decoding or upload.
                if (fi.Length > 1e5)
                {
                    Error = new DefaulErrorInfo(InfoType.Error,
                        Application.Current.Resources["FileHasBeSmallerThan"]
                        + " 100KB");
                    InProgress = false;
                    return;
                }
                System.Drawing.Image bitmap;
                try
                {
                    bitmap = System.Drawing.Image.FromFile(fDialog.FileName);
                }
                catch (Exception)
                {
                    Error = new DefaulErrorInfo(InfoType.Error,
                        Application.Current.Resources["ErrorAvatarHasBeenChanged"] as string);
                    InProgress = false;
                    return;
                }
                byte[] imageBytes;
                using (MemoryStream ms = new MemoryStream())
                {
                    // Every accepted file, PNG included, is converted to JPEG bytes. Those
                    // converted bytes are what both the service and the cached user receive.
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    imageBytes = ms.ToArray();
                }


                if (imageBytes != null)
                {
                    var resource = Application.Current.Resources["AvatarWaitForChange"] as string;
                    Error = new DefaulErrorInfo(InfoType.Error, resource);
                    if (await userService.ChangeAccountImageAsync(imageBytes))
                    {
                        resource = Application.Current.Resources["AvatarHasBeenChanged"] as string;
                        Error = new DefaulErrorInfo(InfoType.Success, resource);
                        // Both the raw bytes and a BitmapImage built from them are stored, so
                        // views bound to either form show the new avatar without reloading the
                        // user.
                        userService.GetMyself().AccountImage = imageBytes;
                        
                        userService.GetMyself().Image = ImageTools.BitmapImageFromBytes(imageBytes);
                    }
                    else
                    {
                        resource = Application.Current.Resources["ErrorAvatarHasBeenChanged"] as string;
                        Error = new DefaulErrorInfo(InfoType.Error, resource);
                    }
                } 
            }

            InProgress = false;
        }

        /// <summary>
        /// Shows a password dialog and, on confirmation, checks that the two new entries match.
        /// Only then does it send the current and new password to the service.
        /// </summary>
        private async void ChangePassword()
        {
            InProgress = true;
            var resource = Application.Current.Resources["PasswordChangeInProgress"] as string;
            Error = new DefaulErrorInfo(InfoType.Info, resource);
            var context = new ChangePasswordVM();
            // The dialog is hosted in the DialogHost identified as "SettingsDialog". The `is true`
            // test treats cancel, null or any non-bool result as a dismissal, which clears the
            // status message.
            var x = await DialogHost.Show(new ChangePasswordView(context), "SettingsDialog");
            if (x is true)
            {
                if (context.NewPassword != context.NewPasswordRepeat)
                {
                    var resource1 = Application.Current.Resources["ErrorPasswordAreSame"];
                    Error = new DefaulErrorInfo(InfoType.Error,resource1 as string);
                    InProgress = false;
                    return;
                }

                var dto = new ChangePassword(context.CurrentPassword, context.NewPassword);
                try
                {
                    // A false result and an exception are reported differently: false gives the
                    // generic not-changed message, while any exception is shown as an invalid
                    // previous password.
                    if (await userService.ChangePasswordAsync(dto) == true)
                    {
                        resource = Application.Current.Resources["PasswordHasBeenChanged"] as string;
                        Error = new DefaulErrorInfo(InfoType.Success, resource);
                    }
                    else
                    {
                        resource = Application.Current.Resources["ErrorPasswordHasNotBeenChanged"] as string;
                        Error = new DefaulErrorInfo(InfoType.Error, resource);
                    }
                }
                catch (Exception)
                {
                    resource = Application.Current.Resources["PreviousPasswordIsInvalid"] as string;
                    Error = new DefaulErrorInfo(InfoType.Error, resource);
                }
            }
            else Error = null;
            InProgress = false;
        }

        private bool CanChangePassword()
        {
            // && binds tighter than ||, so this reads: local users, or IsITMUser users not using
            // Windows authentication, and in both cases only when nothing is in progress.
            return (userService.GetMyself().IsLocal || userService.GetMyself().IsITMUser && !serviceClient.UseWindowsAuthentication) && !InProgress;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
