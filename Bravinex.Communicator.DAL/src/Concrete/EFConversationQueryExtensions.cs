using System.Data.Entity;
using System.Linq;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;

namespace Bravinex.Communicator.DAL.Concrete
{
    /// <summary>
    /// Provides query extentions for entity.
    /// </summary>
    public static class EFConversationQueryExtensions
    {
        /// <summary>
        /// Retrive one conversation by id if any.
        /// </summary>
        /// <param name="query">The query to apply the filter on.</param>
        /// <param name="conversationId">Conversation id to retrieve.</param>
        /// <param name="status">Optional, to search based on status as well.</param>
        /// <returns>The valid object or null.</returns>
        public static EFConversation GetById(this IQueryable<EFConversation> query, int conversationId, ConversationStatus? status = null)
        {
            // A null status means no filter on status, so a conversation is returned whatever its
            // state.
            if (status == null)
                return query.FirstOrDefault(c => c.ConversationId == conversationId);
            // Both sides are cast to nullable int so the enum comparison translates to SQL; no
            // match yields null rather than an exception.
            return query.FirstOrDefault(c => c.ConversationId == conversationId && (int?)c.Status == (int?)status);
        }
        /// <summary>
        /// Includes conversation participants into query.
        /// </summary>
        /// <param name="query">The query to apply the filter on.</param>
        /// <returns>The queryable collection of participating <see cref="EFConversation"/></returns>
        public static IQueryable<EFConversation> WithParticipants(this IQueryable<EFConversation> query)
        {
            // Include only shapes the query; participants are loaded when the query is executed,
            // not here.
            return query.Include(c => c.Participants);
        }

        /// <summary>
        /// Includes conversation readings into query.
        /// </summary>
        /// <param name="query">The query to apply the filter on.</param>
        /// <returns>The queryable collection of <see cref="EFConversation"/></returns>
        public static IQueryable<EFConversation> WithReadings(this IQueryable<EFConversation> query)
        {
            // Readings are eager loaded with the conversation, so later access does not issue one
            // query per conversation.
            return query.Include(c => c.Readings);
        }

    }
}
