/*
 * Turns message models into the view models that display them, choosing by text content first,
 * then by subtype, and falling back to a plain message view model. The constructor stores the
 * user, settings and file-transfer services and publishes itself through the static Instance. That
 * property holds whichever factory was constructed last and is null before the first one.
 */
using Bravinex.Communicator.Client2.ViewModel.Messages;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Bravinex.Communicator.Infrastructure.Model.Users;
using Bravinex.Communicator.Infrastructure.Service;
using System;
using System.Linq;

namespace Bravinex.Communicator.Client2.Factories
{
    public class MessageFactory
    {
        private UserService service;
        private SettingsService settings;
        private FileTransferService transferService;
        public static MessageFactory Instance { get; private set; }
        public MessageFactory(UserService service, SettingsService settings, FileTransferService transferService)
        {
            this.service = service;
            this.settings = settings;
            this.transferService = transferService;
            Instance = this;
        }

        public Client2.ViewModel.Conversations.MessageVM Create(Message message)
        {
            // Text checks run before the type checks, so any subtype whose text is an image URI
            // gets a media view model, and any non-ticket whose text is a URI ending in "gif"
            // gets a GIF view model.
            if (IsImageMessage(message))
            {
                return new Client2.ViewModel.Messages.MediaMessageVM(message, service);
            }
            else if (IsGifMessage(message))
            {
                return new Client2.ViewModel.Messages.GifMessageVM(message, service);
            } 
            else if (message is DownloadTicket)
            {
                // A ticket is not wrapped directly. It first becomes a new download message bound
                // to a fresh FileTransfer and to the download path read from settings.
                return new DownloadFileMessageVM(new DownloadFileMessage(CreateFileTransfer(), (DownloadTicket)message, settings.Others.GetDownloadPath()), service);
            } 
            else if (message is DownloadFileMessage)
            {
                return new DownloadFileMessageVM((DownloadFileMessage)message, service);
            }
            else if (message is SendFileMessage)
            {
                // The message is stamped with the current user's id before wrapping, which
                // overwrites any author it already had.
                message.AuthorId = service.MyId;
                return new SendFileMessageVM((SendFileMessage)message, service);
            } 
            else if (message is InvitationMessage)
            {
                return new InvitationMessageVM((InvitationMessage)message, service);
            }
            else if (message is SystemMessage)
            {
                return new SystemMessageVM((SystemMessage)message, service);
            }

            // Reached by any message that matched no earlier check, including text messages and
            // unlisted subtypes.
            return new Client2.ViewModel.Conversations.MessageVM(message, service);
        }

        /// <summary>
        /// Each call creates a new transfer from the transfer service's GetClient member and the
        /// download path as the settings give it at that moment.
        /// </summary>
        public FileTransfer CreateFileTransfer() {
            return new FileTransfer(
                transferService.GetClient,
                settings.Others.GetDownloadPath()
            );
        }

        static string[] imgExts = { ".jpg", ".jpeg", ".png", ".bmp", ".tiff" };
        private bool IsImageMessage(Message msg) 
        {
            // The extension match is case-sensitive and includes the dot, so ".JPG" fails. Text
            // such as "a.png" fails the URI parse and returns false. Because ".gif" is absent from
            // the list, GIF links fall through to the next check.
            if(msg.Text != null && imgExts.Any(ext => msg.Text.EndsWith(ext)))
            {
                Uri uriResult;
                return Uri.TryCreate(msg.Text, UriKind.Absolute, out uriResult);
            }

            return false;
        }

        /// <summary>
        /// Unlike the image check, this test has no dot, so a URI ending in "xgif" also counts.
        /// </summary>
        private bool IsGifMessage(Message msg) 
        {
            // Matches non-ticket text ending in "gif" that also parses as an absolute URI.
            Uri uriResult;
            return msg?.Text != null && !(msg is DownloadTicket) && msg.Text.EndsWith("gif")
                && Uri.TryCreate(msg.Text, UriKind.Absolute, out uriResult);
        }
    }
}
