/*
 * Coordinates multi-user conversations: it writes conversation state through short-lived
 * repository contexts and then pushes live notifications to the connected clients returned by
 * ClientManager. Per-user progress is tracked as message counts. A read marker and a received
 * marker are set to the conversation's message total, and an active flag records whether the user
 * currently has the conversation open. Most methods do their database writes inside a using block
 * and only notify clients after it, so the participants are loaded eagerly or copied into plain
 * objects first. The conversation container is built from settings, and its ending event is turned
 * into a broadcast that is not stored.
 */
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.DAL.Concrete;
using Bravinex.Communicator.Server.Model.Clients;
using Bravinex.Communicator.Server.Model.Setting;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.ServiceModel;

namespace Bravinex.Communicator.Server.Model.Conversations
{
    public class ConversationManager
    {
        /// <summary>
        /// Built from the settings manager in the constructor; GetConversationById and
        /// ArchivizeAllActiveConversations delegate to it, and its ending event is handled below.
        /// </summary>
        private ConversationContainer container;
        private UserManager userManager;
        private ClientManager clientManager;
        private MessageFactory messageFactory;

        public ConversationManager(UserManager userManager, ClientManager clientManager, SettingsManager settingsManager, MessageFactory messageFactory)
        {
            this.container = new ConversationContainer(settingsManager);
            this.clientManager = clientManager;
            this.userManager = userManager;
            this.messageFactory = messageFactory;
            // Without this subscription, conversations ended by the container would close without
            // participants being told.
            this.container.OnConversationEnding += this.Container_OnConversationEnding;
        }

        private void Container_OnConversationEnding(EFConversation conversation, string authorId)
        {
            // Goes through the non-saving broadcast path with excludeAuthor left false, so every
            // participant's client, the author's included, receives the ending message and nothing
            // is written to the message table.
            SendMessageWithoutSaving(authorId, conversation.ConversationId, new ConversationEndedMessage() { Text = "Rozmowa została zarchiwizowana" });
        }

        /// <summary>
        /// Forwards to JoinConversation using the user's id, so the same read marking, activation
        /// and notifications apply.
        /// </summary>
        private void container_OnUserJoinedConversation(int conversationId, EFUser user)
        {
            this.JoinConversation(user.UserId, conversationId);
        }

        /// <summary>
        /// Reuses the active conversation whose participants are exactly the recipients plus the
        /// author, or creates and saves a new one, then tells each other participant's client; any
        /// exception makes it return null instead of throwing.
        /// </summary>
        public EFConversation StartConversation(string authorId, List<string> recipientIds)
        {
            try
            {
                var author = userManager.GetUserById(authorId);

                var recipients = userManager.GetUsersByIds(recipientIds).ToList();
                // For example, recipients ["b", "c"] and author "a" give ["b", "c", "a"], the set
                // used to look for an existing active conversation.
                var participantIds = recipientIds.Concat(new string[] { authorId }).ToList();
                
                EFConversation conversation = null;

                using (var context = new EFConversationRepository())
                {
                    conversation = context.GetActiveConversationByParticipants(participantIds);

                    if (conversation == null)
                    {
                        // Recipients are wrapped in link entities carrying both the id and the
                        // user entity; the conversation is saved at once so that it exists before
                        // clients are notified.
                        conversation = new EFConversation(author, recipients.ConvertAll(u => new EFUserConversation() { UserRefId = u.UserId, User = u }));
                        conversation.TimeStarted = conversation.TimeStarted;
                        conversation.LastInteractionTime = conversation.TimeStarted;

                        context.Add(conversation);
                        context.SaveChanges();
                    }
                }

                if (recipients != null)
                {
                    // Iterates the conversation's own participants, so a reused conversation
                    // notifies whoever is stored on it; the author is skipped because the caller
                    // receives the return value.
                    foreach (var recipient in conversation.Participants)
                    {
                        if (recipient.UserRefId != authorId)
                        {
                            var client = this.clientManager.GetClient(recipient.UserRefId);

                            if (client != null)
                            {
                                // A failing notification for one recipient is swallowed so that
                                // the others are still notified and the conversation is still
                                // returned.
                                try
                                {
                                    client?.Notify((c) => c.OnConversationStarted(new Conversation(conversation, null)));
                                }
                                catch { }
                            }
                        }
                    }
                }

                return conversation;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Projects only the message count and status, so the whole conversation is not loaded just
        /// to update one user's reading state.
        /// </summary>
        public void ReadConversation(string userId, int conversationId)
        {
            using (var context = new EFConversationRepository())
            {
                var conversationForRead = (from c in context.Items
                                          where c.ConversationId == conversationId
                                          select new 
                                          {
                                              MessagesCount = c.MessagesCount,
                                              Status = c.Status
                                          }).FirstOrDefault();

               if (conversationForRead == null)
                   return;

               userManager.GetUserById(userId);

               if (conversationForRead.Status == ConversationStatus.Active)
               {
                   // Sets the user's read marker to the current total, e.g. a conversation with 12
                   // messages leaves the reader marked at 12.
                   context.MarkMessageReaded(conversationId, userId, conversationForRead.MessagesCount);
                   context.SaveChanges();
               }
               else
               {
                   // A conversation that is no longer active has the user's reading entry removed
                   // instead of advanced.
                   context.RemoveConversationReading(conversationId, userId);
               }

               context.SaveChanges();
            }
        }

        /// <summary>
        /// Wraps the plain text in a new message entity and uses the saving path without sending a
        /// copy to the author.
        /// </summary>
        public SendMessageResult SendMessage(string authorId, int conversationId, string text)
        {
            var author = userManager.GetUserById(authorId);

            var message = new EFMessage() { Text = text };

            return SendMessage(author, conversationId, message, false);
        }

        /// <summary>
        /// Saves the message, updates the conversation's last-message text and the author's
        /// markers, then delivers it live; the result lists participants whose clients were missing
        /// or whose Notify returned false, or null when every client accepted it.
        /// </summary>
        public SendMessageResult SendMessage(EFUser author, int conversationId, EFMessage message, bool includeAuthor = false)
        {
            message.Author = author;
            message.Author_UserId = author.UserId;
            // Timestamps are stored in UTC.
            message.Date = DateTime.UtcNow;
          
            var notReceivedByUserIds = new List<string>();

            using (var messageContext = new EFMessageRepository())
            using (var context = new EFConversationRepository())
            {
                // The lifted nullable addition keeps null when no active count comes back, e.g. 4
                // becomes 5 (the new message's position) while null skips saving and delivery
                // entirely.
                var messageCount = context.GetMessageCountOfActiveConversation(conversationId) + 1;
                var participantIds = context.GetParticipantIds(conversationId);

                if (messageCount.HasValue)
                {
                    message.EFConversation_ConversationId = conversationId;

                    messageContext.Add(message);
                    messageContext.SaveChanges();

                    context.UpdateLastMessage(conversationId, message.Text);
                    // The author counts as having read their own message and is marked active in
                    // the conversation.
                    context.MarkMessageReaded(conversationId, author.UserId, messageCount.Value);
                    context.MarkParticipantActive(conversationId, author.UserId, true);

                    context.SaveChanges();

                    foreach (var recipientId in participantIds)
                    {
                        // includeAuthor is true for download tickets and invitations, so the
                        // author's client also gets those.
                        if (recipientId != author.UserId || includeAuthor)
                        {
                            var recipient = clientManager.GetClient(recipientId);
                            if (recipient != null)
                            {
                                // Notify's boolean decides delivery: true advances the recipient's
                                // received marker to this message's position, false records the id
                                // as not received.
                                if (recipient.Notify((c) => c.OnMsgRecieved(conversationId, Message.FromEntity(message))))
                                {
                                    var recipientUser = userManager.GetUserById(recipientId);

                                    context.MarkMessageReceived(conversationId, recipientUser.UserId, messageCount.Value);
                                }
                                else
                                {
                                    notReceivedByUserIds.Add(recipientId);
                                }
                            }
                            else
                            {
                                notReceivedByUserIds.Add(recipientId);
                            }
                        }
                    }

                    // Second save persists the received markers written during delivery.
                    context.SaveChanges();
                }
            }

            // An empty list is turned into null, so callers see null when every notification
            // succeeded.
            if (notReceivedByUserIds.Any())
            {
                return new SendMessageResult(message.MessageId, notReceivedByUserIds);
            }

            return new SendMessageResult(message.MessageId, null);
        }

        /// <summary>
        /// Broadcasts a DTO message to the conversation's participants without writing it to the
        /// database; if the conversation is not found, only the author's client gets a system
        /// notice.
        /// </summary>
        public void SendMessageWithoutSaving(string authorId, int conversationId, Message message, bool excludeAuthor = false)
        {
            var author = userManager.GetUserById(authorId);

            EFConversation conversation = null;

            using (var context = new EFConversationRepository())
            {
                // Participants and their users are eagerly loaded because the context is disposed
                // before the loop reads them.
                conversation = context.Items.Include(c => c.Participants.Select(p => p.User)).FirstOrDefault(c => c.ConversationId == conversationId);
            }

            if (conversation != null)
            {
                foreach (var participant in conversation.Participants)
                {
                    // With excludeAuthor false every participant is notified; with true the author
                    // is skipped.
                    if (!excludeAuthor || participant.UserRefId != authorId)
                    {
                        Client recipient = this.clientManager.GetClient(participant.UserRefId);
                        if (recipient != null)
                        {
                            recipient.Notify((c) => c.OnMsgRecieved(conversation.ConversationId, message));
                        }
                    }
                }
            }
            else
            {
                // This overload looks the client up by the user entity rather than by id.
                var client = this.clientManager.GetClient(author);
                if (client != null)
                    client.Notify((c) => c.OnMsgRecieved(conversationId, new SystemMessage() { Text = "Romowa nie jest już aktywna." }));
            }
        }

        /// <summary>
        /// Notifies every other participant's client that the author is typing; nothing is
        /// persisted, and a missing conversation or client is ignored.
        /// </summary>
        public void ReportUserTyping(string authorId, int conversationId)
        {
            EFConversation conversation = null; 

            using (var context = new EFConversationRepository())
            {
                conversation = context.Items.Include(c => c.Participants).FirstOrDefault(c => c.ConversationId == conversationId);
            }

            if (conversation != null)
            {
                foreach (var recipient in conversation.Participants.Where(p => p.UserRefId != authorId))
                {
                    this.clientManager.GetClient(recipient.UserRefId)?.Notify((c) => c.OnUserTyping(conversation.ConversationId, authorId));
                }
            }
        }

        public Conversation GetConversationById(int id)
        {
            return this.container.GetById(id);
        }

        /// <summary>
        /// Plain projection of a participant link row, copied to a list so it can be read after the
        /// repository context is disposed.
        /// </summary>
        private class PartActive
        {
            public string UserRefId;
            public bool IsActive;
        }

        /// <summary>
        /// Advances the leaving user's read marker only if they were active, marks them inactive,
        /// then notifies every participant, the leaving user included.
        /// </summary>
        public void LeaveConversation(string userId, int conversationId)
        {
            var user = this.userManager.GetUserById(userId);
            List<PartActive> participants = null;
            using (var context = new EFConversationRepository())
            {
                var count = context.GetMessageCount(conversationId);
                participants = context.context.EFUserConversation.Where(c => c.ConversationRefId == conversationId).Select(c => new PartActive { UserRefId = c.UserRefId, IsActive = c.IsActive }).ToList();
                // A user who was already inactive leaves without gaining read status for messages
                // they never saw.
                if (participants.Any(p => p.UserRefId == userId && p.IsActive == true))
                {
                    context.MarkMessageReaded(conversationId, userId, count);
                }
                context.MarkParticipantActive(conversationId, userId, false);
                context.SaveChanges();
            }

            if (user != null && participants != null)
            {
                foreach (var participant in participants)
                {
                    this.clientManager.GetClient(participant.UserRefId)?.Notify((c) => c.OnUserLeftConversation(conversationId, userId));
                }
            }
        }

        /// <summary>
        /// Variant used on disconnect: an active user gets the read marker and an inactive or
        /// absent user gets the received marker, and the departing user is not notified.
        /// </summary>
        public void LeaveConversationGentlyOnDisconnected(string userId, int conversationId)
        {
            var user = this.userManager.GetUserById(userId);
            List<PartActive> participants = null;
            using (var context = new EFConversationRepository())
            {
                var count = context.GetMessageCount(conversationId);
                participants = context.context.EFUserConversation.Where(c => c.ConversationRefId == conversationId).Select(c => new PartActive { UserRefId = c.UserRefId, IsActive = c.IsActive }).ToList();
                
                // The null-conditional with "is true" sends a user who is not among the
                // participants to the received branch instead of throwing.
                if (participants.FirstOrDefault(c => c.UserRefId == userId)?.IsActive is true)
                {
                    context.MarkMessageReaded(conversationId, userId, count);
                }
                else
                {
                    context.MarkMessageReceived(conversationId, userId, count);
                }

                context.MarkParticipantActive(conversationId, userId, false);
                context.SaveChanges();
            }

            if (user != null && participants != null)
            {
                // The disconnected user is skipped, as their client is going away.
                foreach (var participant in participants.Where(u => u.UserRefId != userId))
                {
                    this.clientManager.GetClient(participant.UserRefId)?.Notify((c) => c.OnUserLeftConversation(conversationId, userId));
                }
            }
        }

        /// <summary>
        /// Filters by id only and includes participants, so the returned entity can still be
        /// traversed after the context is disposed.
        /// </summary>
        public EFConversation GetActiveConversationWithParticipantsById(int conversationId)
        {
            using (var context = new EFConversationRepository())
            {
                return context.Items.Include(c => c.Participants).FirstOrDefault(c => c.ConversationId == conversationId);
            }
        }

        public List<EFMessage> GetMessagesForConversation(int conversationId)
        {
            using (var context = new EFMessageRepository())
            {
                return context.GetByConversationId(conversationId);
            }
        }

        public List<EFConversation> GetLastConversationsByUserId(string userId)
        {
            using (var context = new EFConversationRepository())
            {
                return context.GetLastConversations(userId);
            }
        }

        /// <summary>
        /// The ticket goes through the saving path with includeAuthor set, so the uploader's client
        /// also receives it; the result is true whatever the delivery outcome.
        /// </summary>
        public bool SendDownloadTicket(EFUser author, int conversationId, string fileName, Guid downloadTicketId)
        {
            var ticketMsg = new EFDownloadTicket(fileName, downloadTicketId);
            SendMessage(author, conversationId, ticketMsg, includeAuthor: true);

            return true;
        }

        /// <summary>
        /// An unknown user causes no change. Otherwise the joiner is marked as having read
        /// everything and as active, and all participants' clients, the joiner's included, are told
        /// about the join.
        /// </summary>
        public void JoinConversation(string userId, int conversationId)
        {
            var user = userManager.GetUserById(userId);
            List<string> participantIds = null;

            if (user != null)
            {
                using (var context = new EFConversationRepository())
                {
                    var messages = context.GetMessageCount(conversationId);
                    participantIds = context.GetParticipantIds(conversationId);
                    
                    if (participantIds != null)
                    {
                        // Failures while marking are swallowed, and the join notification is still
                        // sent when participant ids were found.
                        try
                        {
                            context.MarkMessageReaded(conversationId, userId, messages);
                            context.MarkParticipantActive(conversationId, userId, true);
                            context.SaveChanges();
                        }
                        catch { }
                    }
                }

                if (participantIds != null)
                {
                    var recipients = this.clientManager.GetClients(participantIds);
                    foreach (var recipient in recipients)
                    {
                        // The null-conditional skips participants that come back without a
                        // connected client.
                        recipient?.Notify((c) => c.OnUserJoinedConversation(conversationId, userId));
                    }
                }
            }
        }

        public void ArchivizeAllActiveConversations()
        {
            container.ArchivizeAll();
        }

        /// <summary>
        /// Leaves every active conversation of the user one by one; any exception ends the loop
        /// silently, leaving the remaining conversations untouched.
        /// </summary>
        public void TryLeaveAllConversations(string userId)
        {
            try
            {
                var conversations = new List<EFConversation>();
                using (var context = new EFConversationRepository())
                {
                    conversations = context.GetActiveConversationByParicipant(userId);
                }

                if (conversations != null)
                {
                    foreach (var conv in conversations)
                    {
                        this.LeaveConversation(userId, conv.ConversationId);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same loop as TryLeaveAllConversations but with the disconnect variant, which sets
        /// received rather than read markers for inactive users.
        /// </summary>
        public void LeaveAllConversationsGentlyOnDisconnected(string userId)
        {
            try
            {
                var conversations = new List<EFConversation>();
                using (var context = new EFConversationRepository())
                {
                    conversations = context.GetActiveConversationByParicipant(userId);
                }

                if (conversations != null)
                {
                    foreach (var conv in conversations)
                    {
                        this.LeaveConversationGentlyOnDisconnected(userId, conv.ConversationId);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Adds each invited user as a participant with a reading entry. If the enlarged
        /// participant set already matches an active conversation it refuses; otherwise it saves,
        /// sends invitees the refreshed conversation, and posts an invitation message to everyone.
        /// </summary>
        public void InviteUsers(string authorId, int conversationId, List<string> userIds)
        {
            using (var context = new EFConversationRepository())
            {
                // Participants and readings are loaded so that new entries can be added to the
                // existing collections.
                var conversation = context.Items.WithParticipants().WithReadings().GetById(conversationId);

                foreach (var i in userIds)
                {
                    var user = userManager.GetUserById(i);
                    conversation?.AddParticipantAndReading(user);
                }

                var activeConversation = context.GetActiveConversationByParticipants(conversation.Participants.Select(p => p.UserRefId).ToList());

                if (activeConversation != null)
                {
                    // Thrown before SaveChanges, so the added participants are discarded with the
                    // context and the caller receives a service fault.
                    throw new FaultException("Conversation with same users already exists");
                }
                
                context.SaveChanges();

                if (conversation != null)
                {
                    foreach (var recipient in this.clientManager.GetClients(userIds))
                    {
                        // Reloaded after saving and limited to the active status, so the DTO sent
                        // to invitees lists the newly added participants.
                        var conv = context.Items.WithParticipants().GetById(conversationId, ConversationStatus.Active);
                        var dtoConv = new Conversation(conv, null);

                        if (recipient == null)
                            continue;

                        recipient.Notify(a => a.OnConversationStarted(dtoConv));
                    }
                }

                var message = new EFInvitationMessage(userIds);
                var author = this.userManager.GetUserById(authorId);

                // Sent through the saving path with includeAuthor true; since invitees are now
                // stored participants, they also receive the invitation message.
                this.SendMessage(author, conversationId, message, true);
            }
        }
    }
}
