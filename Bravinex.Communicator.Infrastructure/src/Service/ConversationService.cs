using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using Bravinex.Communicator.Infrastructure.Events;
using Bravinex.Communicator.Infrastructure.Model.Abstract;
using Bravinex.Communicator.Infrastructure.Model.Conversations;
using Bravinex.Communicator.Infrastructure.Model.Files;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Bravinex.Communicator.Infrastructure.Service
{
    //commnication with ConversationController
    //manging active conversations
    //menaging selected conversation
    public class ConversationService : IService, IInitializable, IDisposable
    {
        public System.Collections.ObjectModel.ObservableCollection<ExtendedConversation> ActiveConversations
        {
            get
            {
                return repository.ActiveConversations;
            }
        }

        private ServiceClient client;  
        private UserService userService;  
        private ConversationRepository repository;
        private FileTransferService fileTransfer;
        private SettingsService settings;

        public ConversationService(ServiceClient client, UserService userService, IEventAggregator aggregator, ConversationRepository repository
            , FileTransferService fileTransfer, SettingsService settings)
        {
            this.client = client;
            this.userService = userService;
            this.repository = repository;
            this.fileTransfer = fileTransfer;
            this.settings = settings;

            if (aggregator != null)
                aggregator.GetEvent<UserTypingEvent>().Subscribe(UserTypingRecieved);

            client.OnConnectionRestoreEnded += Client_OnConnectionRestoreEnded;
        }

        /// <summary>
        /// Only a fully restored connection triggers the catch-up; any other restore result leaves
        /// missed messages unfetched.
        /// </summary>
        private void Client_OnConnectionRestoreEnded(ServiceClient.ConnectionRestoreResult restoreResult)
        {
            if (restoreResult == ServiceClient.ConnectionRestoreResult.Success)
            {
                AddOutstandingMessages();
            }
        }

        /// <summary>
        /// Async void, so exceptions from the server calls are not observed by any caller and
        /// nothing awaits completion of the catch-up.
        /// </summary>
        private async void AddOutstandingMessages()
        {
            //this method is needed because when there was no connection there could be some missed messages and we need to have all of them
            //because on one side we need to add missed messages and on other side update names in conversation then we have to use the same logic

            var outstandingConvesations = await client.CallAsync(c => c.GetLastConversations());
            if (outstandingConvesations == null)
            {
                return;
            }

            foreach (var conversation in outstandingConvesations) //go through every conversation
            {
                var activeConversation = ActiveConversations.FirstOrDefault(ac => ac.ConversationId == conversation.ConversationId);
                if (activeConversation != null)//could be null if there are too many conversations and there was no need to load all of them when client was offline
                {
                    //we have outstanding conversation in our active conversations
                    //we may have to update its names
                    var notCachedParticipantIds = conversation.ParticipantsIds.Where(ep => !activeConversation.Participants.Any(np => np.UserId == ep));
                    // The query is deferred, so it is re-evaluated against the current
                    // participants each time it is enumerated.
                    if (notCachedParticipantIds.Any()) //we dont have some recipients so we need to get them
                        await repository.UpdateParticipantsInConversation(activeConversation, notCachedParticipantIds.Select(p => p));

                    //count of all messages stored in conversation which came from DTO
                    //count at the server side which indicates how much messages are really in that conversation

                    if (activeConversation.MessagesCount != conversation.MessagesCount)
                    {
                        // Count mismatch is the only signal for missed messages; equal counts skip
                        // the server fetch entirely.
                        var msgs = client.Call(c => c.GetMessagesForConversation(conversation.ConversationId)); //as here we call asynchones call we want non asynchronous here

                        if(msgs != null)
                        {
                            // Local messages are loaded first so that skipping the already-held
                            // count below lines up with the server list, e.g. 12 held of 15 on
                            // server handles the last 3.
                            await repository.GetMessages(conversation.ConversationId, false, activeConversation.MessagesCount); //we pass how much messages we have

                            foreach (var msg in msgs.Skip(activeConversation.MessagesCount)) //first local messages
                            {
                                repository.HandleMessage(new ConversationMessage(conversation.ConversationId, msg)); 
                            }
                        }
                        
                    }
                }
                else //i dont have conversation in my active conversation because client was offline and then logged and there was too many conversations so only = X conversation were loaded
                {
                    // A null result skips this conversation and the loop continues.
                    var msgs = client.Call(c => c.GetMessagesForConversation(conversation.ConversationId)); //as here we call asynchones call we want non asynchronous here
                    if (msgs == null)
                        continue;
                    foreach (var msg in msgs)
                    {
                        repository.HandleMessage(new ConversationMessage(conversation.ConversationId, msg));
                    }
                }
            }
        }

        private void UserTypingRecieved(UserTyping userTyping)
        {
            // Typing events for conversations not held locally are dropped.
            ExtendedConversation conversation = repository.GetConversation(userTyping.ConversationId);
            if (conversation != null)
                conversation.UserTyping.OnReceive();
        }

        public ConversationFilter GetDefaultFilter()
        {
            return new ConversationFilter(userService.GetMyself().UserId);
        }

        public ConversationFilter GetFilterForUser(string userId)
        {
            var filter = new ConversationFilter(userService.GetMyself().UserId);
            filter.ParticipantId = userId;
            return filter;
        }

        public void Dispose()
        {
            
        }

        public void Initialize()
        {

        }

        /// <summary>
        /// Raised only when a new conversation is created, not when an existing one is returned.
        /// </summary>
        public event Action<ExtendedConversation> CreatedConversation;
        /// <summary>
        /// Creates Conversation if needed, and returns it
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ExtendedConversation AddOrGetConversation(List<string> ids, bool startedByMe = false)
        {
            // A conversation that has ended is treated as absent, so a fresh one is started with
            // the same participants.
            var alreadyExist = repository.GetByParticipants(ids);
            if (alreadyExist == null || alreadyExist.HasEnded())
            {
                //dostat data od servera a pak udelat ExtendedConversationu
                var c = client.Call((c2) => c2.StartConversation(ids));
                alreadyExist = new ExtendedConversation(c, userService) { JustStaredByMe = startedByMe};
				if ( alreadyExist != null )
                {
                    repository.AddActiveConversation(alreadyExist);
                    CreatedConversation?.Invoke(alreadyExist);
                }
            }
            return alreadyExist;
        }

        public async Task<bool> Send(int conversationId, string text)
        {
            if (text == null) return false;

            try
            {
                // The formatted text is used both for the local copy and for what is sent, so both
                // show the same string.
                var formatedText = text.ToUtf8();
                var msg = MessageForMe(formatedText);
                var cm = new ConversationMessage(conversationId, msg); //create message for conversation handle
                var result = await client.CallAsync((c) => c.SendMessage(conversationId, formatedText));
                // A null result still returns true but the message is never added locally.
                if(result != null)
                {
                    msg.MessageId = result.Id;
                    msg.Status = GetStatusForMessage(conversationId, msg, result);

                    // The server does not echo own messages back, so the sent message is added to
                    // the repository here.
                    repository.HandleMessage(cm); //ConvesationContoller dosnt know about sending messages becouse IWant sending messages method, so we will handle own message manually here
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// ReceivedByAll only when no recipient failed; ReceivedBySome only when the failure count
        /// differs from recipients minus one (presumably excluding the sender); otherwise Sended.
        /// With 4 recipients, 3 failures stays Sended, 1 failure is ReceivedBySome.
        /// </summary>
        public MessageStatus GetStatusForMessage(int conversationId, Message msg, SendMessageResult result)
        {
            var status = MessageStatus.Sended;
            var activeConversation = repository.GetConversation(conversationId);

            if (result != null && activeConversation != null)
            {
                msg.MessageId = result.Id;
                if (result.FailedRecipientIds?.Any() == true)
                {
                    if(result.FailedRecipientIds.Count != activeConversation.Recipients.Count - 1) //not sent to all recipients
                        status = MessageStatus.ReceivedBySome;
                }
                else status = MessageStatus.ReceivedByAll;
            }

            return status;
        }

        private Message MessageForMe(string text)
        {
            return new Message()
            {
                AuthorId = userService.MyId,
                Date = DateTime.Now,
                IsMine = true,
                Text = text,
                Status = MessageStatus.Created
            };
        }

        public void SendDownloadTicket(int conversationId, string fileName, Guid fileId)
        {
            client.CallAsync(c => c.SendDownloadTicket(conversationId, fileName, fileId));
        }

        public void ReportTyping(int conversationId)
        {
            client.CallAsync(c => c.ReportUserTyping(conversationId));
        }

        /// <summary>
        /// The local unread count is cleared before the server is told, so the UI updates even if
        /// the call fails.
        /// </summary>
        public void MarkAsReaded(int conversationId)
        {
            var conv = repository.GetConversation(conversationId);
            if(conv != null)
            {
                repository.UpdateUnreadedMessagesCount(conv, 0);
            }
            // Fire-and-forget; the returned task is not awaited.
            client.CallAsync(c => c.ReadConversation(conversationId));
        }

        public void JoinConversation(int id)
        {
            client.CallAsync(c => c.JoinConversation(id));
        }

        public void LeaveConversation(int id)
        {
            client.CallAsync(c => c.LeaveConversation(id));
        }

        public Task InviteUsers(int conversationId, List<string> userIds)
        {
            return client.CallAsync(u => u.Invite(conversationId, userIds));
        }

        /// <summary>
        /// Returns null when the conversation is unknown locally.
        /// </summary>
        public SendFileMessage UploadFile(int conversationId, string filePath)
        {
            var conversation = repository.GetConversation(conversationId);
            if(conversation != null)
            {
                var ft = new FileTransfer(fileTransfer.GetClient, settings.Others.GetDownloadPath());
                SendFileMessage fileMsg = new SendFileMessage(ft, filePath);
                Action<string, Guid> onSended = null;
                // The handler unsubscribes itself, so the download ticket is sent once per upload
                // even if the event fires again.
                onSended = (file, id) =>
                {
                    SendDownloadTicket(conversation.ConversationId, file, id);
                    fileMsg.OnFileSended -= onSended;
                };
                fileMsg.OnFileSended += onSended;
                // The handler is attached before the dialog starts the transfer so a completion
                // event cannot be missed.
                fileMsg.SendFileDialogExecute();

                return fileMsg;
            }
            return null;
        }


    }
}
