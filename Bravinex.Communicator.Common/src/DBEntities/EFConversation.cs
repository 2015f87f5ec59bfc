/*
 * Entity for a chat conversation with its author, participant links, messages and one reading row
 * per participant, serialized by data contract. The two-argument constructor and
 * AddParticipantAndReading keep Participants and Readings in step and set ParticipantCache to an
 * MD5 hex digest of the sorted participant ids. Matching that digest with GetParticipantHash finds
 * a conversation by its member set.
 */
namespace Bravinex.Communicator.Common.DBEntities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Bravinex.Communicator.Common.SharedModel;

    [DataContract]
    public class EFConversation
    {
        [Key]
        [DataMember]
        public int ConversationId { get; set; }

        [DataMember]
        public virtual EFUser Author { get; set; }
        [ForeignKey("Author")]
        public string Author_UserId { get; set; }

        [DataMember]
        public virtual ICollection<EFUserConversation> Participants { get; private set; }

        [DataMember]
        public virtual ICollection<EFMessage> Messages { get; set; }

        [DataMember]
        public virtual ICollection<EFReceiving> Readings { get; set; }

        [DataMember]
        public DateTime TimeStarted { get; set; }

        [DataMember]
        public ConversationStatus Status { get; set; }

        [DataMember]
        public bool HasUnreadedMessages { get; set; }

        [DataMember]
        public int MessagesCount { get; set; }

        [DataMember]
        public DateTime? LastInteractionTime { get; set; }

        public string ParticipantCache { get; set; }

        [NotMapped]
        public string LastMessage { get; set; }

        [NotMapped]
        public List<string> ParticipantsIds { get; set; }

        /// <summary>
        /// Stamps TimeStarted in UTC, sets LastInteractionTime to that same instant and sets the
        /// status to Active; Messages stays null here.
        /// </summary>
        public EFConversation()
        {
            Participants = new List<EFUserConversation>();
            Readings = new List<EFReceiving>();
            TimeStarted = DateTime.UtcNow;
            LastInteractionTime = TimeStarted;
            Status = ConversationStatus.Active;
        }

        public EFConversation(EFUser author, List<EFUserConversation> Participants)
            : this()
        {
            Messages = new List<EFMessage>();
            Readings = new List<EFReceiving>();
            Author = author;
            Author_UserId = author.UserId;
            // The caller's list is adopted, not copied, so the author added below also appears in
            // it.
            this.Participants = Participants;
            if (!Participants.Any(p => p.UserRefId == author.UserId))
                this.Participants.Add(new EFUserConversation() { ConversationRefId = ConversationId, UserRefId = author.UserId, User = author } );
            // The loop runs after the author joins that same list, so the author gets a reading
            // too: participants A and B with author C give three readings.
            foreach (var participant in Participants)
            {
                Readings.Add(new EFReceiving { Reader_UserId = participant.UserRefId, EFConversation_ConversationId = ConversationId });
            }
            UpdateParticipantCache(Participants.Select(x => x.UserRefId).ToList());
        }

        /// <summary>
        /// Adds nothing when the user is already present. The link and the reading are checked
        /// separately, so only a missing one is added, and the cache is recomputed only when a link
        /// is added.
        /// </summary>
        public void AddParticipantAndReading(EFUser participant)
        {
            if (!Participants.Any(p => p.UserRefId == participant.UserId))
            {
                Participants.Add(new EFUserConversation() { ConversationRefId = ConversationId, UserRefId = participant.UserId });
                UpdateParticipantCache(Participants.Select(x => x.UserRefId).ToList());
            }

            if (!Readings.Any(p => p.Reader_UserId == participant.UserId))
            {
                Readings.Add(new EFReceiving { EFConversation_ConversationId = ConversationId, Reader_UserId = participant.UserId });
            }
        }

        /// <summary>
        /// Sets the unmapped LastMessage from message.Text, stamps the UTC time and adds one to
        /// MessagesCount per call.
        /// </summary>
        public void UpdateLastMessage(EFMessage message)
        {
            LastMessage = message.Text;
            LastInteractionTime = DateTime.UtcNow;
            MessagesCount++;
        }

        /// <summary>
        /// A null list leaves ParticipantCache unchanged.
        /// </summary>
        private void UpdateParticipantCache(List<string> partIds)
        {
            if (partIds != null)
            {
                ParticipantCache = GetParticipantHash(partIds);
            }
        }

        /// <summary>
        /// Ids are sorted, then joined with '|', so order doesn't matter: ["b","a"] hashes "a|b".
        /// Duplicates are kept.
        /// </summary>
        public static string GetParticipantHash(List<string> partIds)
        {
            return MD5Hash(
                string.Join("|",
                    partIds.OrderBy(x => x)));
        }

        /// <summary>
        /// Encodes the text as ASCII, hashes it with MD5 and writes each of the 16 bytes as two
        /// lowercase hex digits, giving 32 characters.
        /// </summary>
        private static string MD5Hash(string text)
        {
            using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                md5.ComputeHash(new System.Text.ASCIIEncoding().GetBytes(text));
                var result = md5.Hash;
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
                for (int i = 0; i < result.Length; i++)
                {
                    strBuilder.Append(result[i].ToString("x2"));
                }
                return strBuilder.ToString();
            }
        }
    }
}
