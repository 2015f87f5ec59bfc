/*
 * Message view model for an image given by URL in the message text. The constructor hands that URL
 * to an AsyncImage for loading, so the text must be an absolute URI or the Uri constructor throws
 * UriFormatException. OpenLink launches the source only for http or https URIs and swallows any
 * exception from launching, while CopyLink copies the raw text.
 */
using Bravinex.Communicator.Client2.ViewModel.Controls;
using Bravinex.Communicator.Client2.ViewModel.Conversations;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Infrastructure.Service;
using Prism.Commands;
using System;
using Bravinex.Communicator.Client2.ViewModel.Users;
using System.Diagnostics;
using System.Windows;

namespace Bravinex.Communicator.Client2.ViewModel.Messages
{
    public class MediaMessageVM : MessageVM
    {
        private string mediaSource;
        public string MediaSource
        {
            get { return mediaSource; }
            set { SetProperty(ref mediaSource, value); }
        }

        public AsyncImage AsynchronousImage { get; set; }

        public DelegateCommand OpenCommand { get; private set; }

        // Copy the source media file path to the Windows clipboard
        public DelegateCommand CopyLinkCommand { get; private set; }
        

        public MediaMessageVM(Message message, UserService service = null) : base(message, service)
        {
            // Sets the field directly, so no change notification is raised during construction.
            mediaSource = message.Text;

            AsynchronousImage = new AsyncImage();
            AsynchronousImage.Url = new Uri(mediaSource);

            OpenCommand = new DelegateCommand(OpenLink);
            CopyLinkCommand = new DelegateCommand(CopyLink);

        }
        private void CopyLink()
        {
            System.Windows.Clipboard.SetText(MediaSource);
        }

        private void OpenLink()
        {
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

        /// <summary>
        /// Only absolute http and https URIs pass. A local file path, for example, yields false, so
        /// OpenLink does nothing.
        /// </summary>
        private static bool TryGetWebLink(string source, out Uri uri)
        {
            return Uri.TryCreate(source, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
