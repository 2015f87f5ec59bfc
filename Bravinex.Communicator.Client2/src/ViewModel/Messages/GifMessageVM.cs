/*
 * Message view model for an animated image whose source is the message text. Play and OpenLink
 * re-raise the MediaSource notification so bound controls read the same value again. OpenLink then
 * opens the source with the system's default handler, but only when it parses as an absolute http
 * or https URI, and any exception from launching is swallowed. CopyLink puts the raw source text
 * on the clipboard.
 */
using System;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Client2.ViewModel.Controls;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Common.Tools;
using Prism.Commands;
using Bravinex.Communicator.Client2.Views.Controls;
using System.Diagnostics;
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Media;
using Bravinex.Communicator.Client2.ViewModel.Notification;
using Bravinex.Communicator.Client2.Factories;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Messages
{
    public class GifMessageVM : MessageVM
    {

        private string mediaSource;
        public string MediaSource
        {
            get { return mediaSource; }
            set { SetProperty(ref mediaSource, value); }
        }

        public DelegateCommand OpenCommand { get; private set; }

        // Copy the source media file path to the Windows clipboard
        public DelegateCommand CopyLinkCommand { get; private set; }

        //Play gif
        public DelegateCommand PlayCommand { get; private set; }


        public GifMessageVM(Message message, UserService service = null) : base(message, service)

        {
            MediaSource = message.Text;
            OpenCommand = new DelegateCommand(OpenLink);
            CopyLinkCommand = new DelegateCommand(CopyLink);
            PlayCommand = new DelegateCommand(Play);
        }


        private void Play()
        {
            // The value is unchanged; the notification alone makes bindings re-read MediaSource.
            this.OnPropertyChanged(() => MediaSource);
        }
        private void CopyLink()
        {
            System.Windows.Clipboard.SetText(MediaSource);
        }

        private void OpenLink()
        {
            this.OnPropertyChanged(() => MediaSource);
            try
            {
                Uri uri;
                if (TryGetWebLink(MediaSource, out uri))
                {
                    Process.Start(uri.AbsoluteUri);
                }
            }
            catch { }
        }

        private static bool TryGetWebLink(string source, out Uri uri)
        {
            return Uri.TryCreate(source, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

    }
}
