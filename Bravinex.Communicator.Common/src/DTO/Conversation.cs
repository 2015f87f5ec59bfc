using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Bravinex.Communicator.Common.DTO
{
    /// <summary>
    /// A conversation as clients see it: its participants by id, the per-reader counters and the
    /// messages that were loaded with it.
    /// </summary>
    [DataContract]
    public class Conversation
    {
        public Conversation()
        {
            ParticipantsIds = new List<string>();
            Readings = new List<Receiving>();
            Messages = new List<Message>();
        }

        /// <summary>
        /// Takes the messages loaded with the entity.
        /// </summary>
        public Conversation(EFConversation conversation) : this(conversation, conversation.Messages)
        {
        }

        /// <summary>
        /// Takes the given messages instead of the entity's; null gives an empty list.
        /// </summary>
        public Conversation(EFConversation conversation, IEnumerable<EFMessage> messages)
        {
            ConversationId = conversation.ConversationId;
            AuthorId = conversation.Author_UserId ?? conversation.Author?.UserId;
            TimeStarted = conversation.TimeStarted;
            LastInteractionTime = conversation.LastInteractionTime;
            MessagesCount = conversation.MessagesCount;
            Status = conversation.Status;
            ParticipantsIds = conversation.ParticipantsIds
                ?? conversation.Participants?.Select(p => p.UserRefId).ToList()
                ?? new List<string>();
            Readings = conversation.Readings?.Select(Receiving.Convert).ToList() ?? new List<Receiving>();
            Messages = messages?.Select(Message.FromEntity).ToList() ?? new List<Message>();
            // The entity keeps its last message only in memory, so one read from the database
            // takes the text of the newest loaded message.
            LastMessage = conversation.LastMessage ?? Messages.OrderBy(m => m.Date).LastOrDefault()?.Text;
        }

        [DataMember]
        public int ConversationId { get; set; }

        [DataMember]
        public string AuthorId { get; set; }

        [DataMember]
        public DateTime TimeStarted { get; set; }

        [DataMember]
        public DateTime? LastInteractionTime { get; set; }

        [DataMember]
        public string LastMessage { get; set; }

        [DataMember]
        public int MessagesCount { get; set; }

        [DataMember]
        public ConversationStatus Status { get; set; }

        [DataMember]
        public List<string> ParticipantsIds { get; set; }

        [DataMember]
        public List<Receiving> Readings { get; set; }

        [DataMember]
        public List<Message> Messages { get; set; }

        public bool UserParticipates(string userId)
        {
            return AuthorId == userId || ParticipantsIds?.Contains(userId) == true;
        }
    }
}
