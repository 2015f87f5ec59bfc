using System;

namespace Bravinex.Communicator.Infrastructure.Model.Conversations
{
    /// <summary>
    /// What the conversation archive is searched by. RemoteRepository.ApplyFilter turns it into a
    /// query (remote or in memory); a member left null or empty does not filter.
    /// </summary>
    public class ConversationFilter
    {
        public ConversationFilter(string ownerId)
        {
            this.OwnerId = ownerId;
        }

        /// <summary>
        /// The user whose conversations are searched: the ones he wrote or takes part in.
        /// </summary>
        public string OwnerId { get; set; }

        /// <summary>
        /// Text one of the conversation's messages contains.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Earliest start of the conversation (inclusive).
        /// </summary>
        public DateTime? DateFrom { get; set; }

        /// <summary>
        /// Latest start of the conversation (inclusive).
        /// </summary>
        public DateTime? DateTo { get; set; }

        /// <summary>
        /// Part of a participant's display name; several, separated by commas, must all match.
        /// </summary>
        public string Participants { get; set; }

        /// <summary>
        /// Id of a user who must take part in the conversation.
        /// </summary>
        public string ParticipantId { get; set; }
    }
}
