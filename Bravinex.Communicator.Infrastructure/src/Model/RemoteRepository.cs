/*
 * Exposes the server's entity sets as LINQ queries that are built on the client and run on the
 * server, and builds filtered, ordered and paged conversation queries on top of them. Each entity
 * property wraps the same delegate, which sends a Remote.Linq expression to the service client and
 * gets dynamic objects back. GetQuery, GetConversations and GetConversationsRange all go through
 * the IQueryable ApplyFilter. A second ApplyFilter overload runs the same kind of filter over
 * conversations already held in memory.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using System.Linq;
using Aqua.Dynamic;
using Bravinex.Communicator.Common;
using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DBEntities;
using Remote.Linq;
using Remote.Linq.Aqua;
using Bravinex.Communicator.Infrastructure.Events;

using Bravinex.Communicator.Infrastructure.Service;
using Bravinex.Communicator.Infrastructure.Model.Conversations;

namespace Bravinex.Communicator.Infrastructure.Model
{
    public class RemoteRepository : Abstract.IRemoteRepository
    {
        /// <summary>
        /// Takes a serialisable Remote.Linq expression and returns the server's result rows as Aqua
        /// dynamic objects. Every queryable below runs through it.
        /// </summary>
        private readonly Func<Remote.Linq.Expressions.Expression, IEnumerable<DynamicObject>> _dataProvider;

        public RemoteRepository(IServiceMessenger messanger, ServiceClient client)
        {
            // The client is captured, not its Service, so client.Service is read again on each
            // query execution.
            this._dataProvider = (expression) => client.Service.ExecuteQuery(expression);
        }

        /// <summary>
        /// Each read makes a new queryable. Nothing is sent to the server until the query is
        /// enumerated.
        /// </summary>
        public System.Linq.IQueryable<EFUser> Users
        {
            get { return RemoteQueryable.Create<EFUser>(this._dataProvider); }
        }
        public System.Linq.IQueryable<EFMessage> Messages
        {
            get { return RemoteQueryable.Create<EFMessage>(this._dataProvider); }
        }
        public System.Linq.IQueryable<EFStatement> Statements
        {
            get { return RemoteQueryable.Create<EFStatement>(this._dataProvider); }
        }
        public System.Linq.IQueryable<EFConversation> Conversations
        {
            get { return RemoteQueryable.Create<EFConversation>(this._dataProvider); }
        }

        /// <summary>
        /// page is 1-based: page 3 with perPage 10 skips 20 rows and takes 10. With unlimited true,
        /// the filtered query is returned with no ordering and no paging.
        /// </summary>
        public System.Linq.IQueryable<EFConversation> GetConversations(ConversationFilter filter, int page = 1, int perPage = 10, bool unlimited = false)
        {
            var conv = this.GetQuery(filter);

            // Ordering comes before Skip and Take so that pages are stable: newest interaction
            // first, and ties broken by newest start time.
            if (!unlimited)
                conv = conv.OrderByDescending((c) => c.LastInteractionTime).ThenByDescending((c) => c.TimeStarted).Skip((page - 1) * perPage).Take(perPage);

            return conv;
        }


        /// <summary>
        /// from goes to Skip and to goes to Take as a count: from 20, to 10 returns rows 21 to 30
        /// of the ordering.
        /// </summary>
        public IQueryable<EFConversation> GetConversationsRange(ConversationFilter filter, int from = 1, int to = 10)
        {
            return this.GetQuery(filter).OrderByDescending((c) => c.LastInteractionTime).ThenByDescending((c) => c.TimeStarted).Skip(from).Take(to);
        }


        /// <summary>
        /// Apply conversation filtering
        /// </summary>
        /// <param name="conv">query</param>
        /// <param name="filter">filter</param>
        /// <returns>query with filter</returns>
        public static IQueryable<EFConversation> ApplyFilter(IQueryable<EFConversation> conv, ConversationFilter filter)
        {
            // Related collections and the author are included so that the server query, and the
            // returned entities, carry them.
            var c = conv
                .Include((x) => x.Participants)
                .Include((x) => x.Readings)
                .Include((x) => x.Messages)
                .Include((x) => x.Author);

            // Always applied: only conversations the owner started or takes part in are kept.
            c = c.Where((x) => x.Author.UserId == filter.OwnerId || x.Participants.Any((p) => p.UserRefId == filter.OwnerId));

            if (!String.IsNullOrEmpty(filter.Text))
            {
                // Keeps a conversation when any one of its messages contains the text.
                c = c.Where((x) => x.Messages.Any(m => m.Text.Contains(filter.Text)));
            }

            if (filter.DateFrom.HasValue)
            {
                // Both date bounds are inclusive and are compared with TimeStarted only.
                c = c.Where((x) => x.TimeStarted >= filter.DateFrom);
            }

            if (filter.DateTo.HasValue)
            {
                c = c.Where((x) => x.TimeStarted <= filter.DateTo);
            }

            // all participiants
            if (!String.IsNullOrEmpty(filter.Participants) && filter.Participants.Contains(','))
            {
                // Fragments are not trimmed, so "Ann, Bob" looks for " Bob" with its leading
                // space.
                String[] participants = filter.Participants.Split(',');
                // Every fragment must match some participant's display name. The author is not
                // checked in this branch.
                c = c.Where((x) => participants.All((p) => x.Participants.Any((ap) => ap.User.DisplayName.Contains(p))));
            }

            // some participiants
            else if (!String.IsNullOrEmpty(filter.Participants))
            {
                var participant = filter.Participants;
                // With no comma, the whole string is one name, matched against the author or any
                // participant.
                c = c.Where((x) => x.Author.DisplayName.Contains(participant) || x.Participants.Any((p) => p.User.DisplayName.Contains(participant)));
            }

            if (filter.ParticipantId != null){
                // Narrows further to conversations that list this participant id. This works on
                // top of the owner rule.
                c = c.Where(x => x.Participants.Any(p => p.UserRefId == filter.ParticipantId));
            }

            return c;
        }


        /// <summary>
        /// Apply conversation filtering, but in memory....
        /// </summary>
        /// <param name="conv">Conversation</param>
        /// <param name="filter">Filter</param>
        /// <returns>Filtered conv</returns>
        public static IEnumerable<ExtendedConversation> ApplyFilter(IEnumerable<ExtendedConversation> conv, ConversationFilter filter)
        {
            // Deferred LINQ to Objects: the lambdas capture filter, so its values are read when
            // the result is enumerated, while the if checks below use the values at call time.
            var c = conv;
            // Unlike the IQueryable version, the owner must be among the participants. Being the
            // author alone is not enough.
            c = c.Where((x) => x.Participants.Any((p) => p.UserId == filter.OwnerId));

            if (!String.IsNullOrEmpty(filter.Text))
            {

                // A message with null Text counts as no match instead of throwing.
                c = c.Where((x) => x.Messages.Any(m => m.Text?.Contains(filter.Text) ?? false));
            }

            if (filter.DateFrom.HasValue)
            {
                c = c.Where((x) => x.TimeStarted >= filter.DateFrom);
            }

            if (filter.DateTo.HasValue)
            {
                c = c.Where((x) => x.TimeStarted <= filter.DateTo);
            }

            // all participiants
            if (!String.IsNullOrEmpty(filter.Participants) && filter.Participants.Contains(','))
            {
                String[] participants = filter.Participants.Split(',');
                // Same all-fragments rule as the server query, using each participant's
                // DisplayName directly.
                c = c.Where((x) => participants.All((p) => x.Participants.Any((ap) => ap.DisplayName.Contains(p))));
            }

            // some participiants
            else if (!String.IsNullOrEmpty(filter.Participants))
            {
                var participant = filter.Participants;
                c = c.Where((x) => x.Author.DisplayName.Contains(participant) || x.Participants.Any((p) => p.DisplayName.Contains(participant)));
            }

            if (filter.ParticipantId != null)
            {
                c = c.Where((x) => x.Participants.Any((p) => p.UserId == filter.ParticipantId));
            }

            return c;
        }

        /// <summary>
        /// Get filtred query
        /// </summary>
        /// <param name="filter">Filter</param>
        /// <returns>Query</returns>
        public IQueryable<EFConversation> GetQuery(ConversationFilter filter)
        {
            // Starts from a fresh Conversations queryable each call.
            return ApplyFilter(this.Conversations, filter);
        }
    }
}
