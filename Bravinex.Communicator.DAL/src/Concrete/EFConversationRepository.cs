/*
 * Repository over the conversation data of a shared Entity Framework context (`context`, from the
 * base class), which every method reads and writes. Some methods go through LINQ and the change
 * tracker and end in SaveChanges. Others send raw SQL that runs at once against the database and
 * bypasses tracked entities. Each raw-SQL method picks one of two statements depending on whether
 * the context is a PostgreMessengerContext or not. Several readers project rows into anonymous
 * types and rebuild detached EFConversation objects that carry participant ids instead of loaded
 * participant entities.
 */
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.SharedModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.SqlServer;
using System.Linq;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class EFConversationRepository : BaseRepository
    {
        /// <summary>
        /// Small holder pairing a conversation id with a message count.
        /// </summary>
        public class ConversationRefinedPerf
        {
            public ConversationRefinedPerf()
            {

            }

            public int ConversationId { get; set; }
            public int MsgCount { get; set; }
        }
        /// <summary>
        /// Unfiltered, tracked conversations with no related data included; callers add their own
        /// filters and includes.
        /// </summary>
        public IQueryable<EFConversation> Items
        {
            get
            {
                return context.Conversations;
            }
        }

        /// <summary>
        /// Eager-loads author, participants, readings and messages, plus the author of each message
        /// through the nested Select include, so the whole graph comes back in one query.
        /// </summary>
        public IQueryable<EFConversation> ItemsPopulatedFull
        {
            get
            {
                return context.Conversations.Include(c => c.Author)
                    .Include(c => c.Participants)
                    .Include(c => c.Messages)
                    .Include(c => c.Readings)
                    .Include(c => c.Messages.Select(m => m.Author));
            }
        }


        /// <summary>
        /// Tracked conversations with author, participants and readings, newest TimeStarted first.
        /// </summary>
        private IQueryable<EFConversation> All()
        {
            return context.Conversations.Include(c => c.Author)
                .Include(c => c.Participants)
                .Include(c => c.Readings)
                .OrderByDescending(c => c.TimeStarted);
        }


        public bool ConversationExists(int conversationId)
        {
            return Items.Any(c => c.ConversationId == conversationId);
        }

        /// <summary>
        /// Attaching the author and each participant's user puts them in the Unchanged state, so
        /// Add inserts only the conversation and its owned rows rather than new user rows.
        /// SaveChanges runs at once, so the insert is not deferred.
        /// </summary>
        public void Add(EFConversation item)
        {
            context.Users.Attach(item.Author);
            item.Participants.ToList().ForEach(p => { context.Users.Attach(p.User); });
            context.Users.Attach(item.Author);
            context.Conversations.Add(item);
            context.SaveChanges();
        }



        /// <summary>
        /// Attaches the detached item first so the following removals act on entities the context
        /// tracks.
        /// </summary>
        public void Remove(EFConversation item)
        {
            context.Conversations.Attach(item);
            // Any exception while removing messages is caught and ignored, so the conversation
            // removal and the save still run.
            try
            {
                foreach (EFMessage messageItem in item.Messages.ToList())
                {
                    context.Messages.Remove(messageItem);
                }
            }
            catch (Exception ex)
            {
            }

            context.Conversations.Remove(item);
            context.SaveChanges();
        }


        /// <summary>
        /// Messages and readings of every conversation are marked for deletion before the
        /// conversations themselves, and all of it is written in a single SaveChanges.
        /// </summary>
        public void RemoveRange(IEnumerable<EFConversation> items)
        {
            foreach (EFConversation item in items)
            {
                context.Messages.RemoveRange(item.Messages);
                context.Receivings.RemoveRange(item.Readings);
            }
            context.Conversations.RemoveRange(items);
            context.SaveChanges();
        }

        /// <summary>
        /// The two loops only read each participant's User and each reading's Reader and discard
        /// the values. The only write is SaveChanges, which persists whatever changes the context
        /// already tracks.
        /// </summary>
        public void Update(EFConversation item)
        {
            if (item.Participants != null)
            {
                foreach (EFUserConversation part in item.Participants)
                {
                    var user = part.User;
                }
            }
            if (item.Readings != null)
            {

                foreach (EFReceiving msg in item.Readings)
                {
                    var reader = msg.Reader;
                }
            }
            context.SaveChanges();
        }

        /// <summary>
        /// First throws when the id is unknown, and that exception, like a failed save, reaches the
        /// caller. The null check below never sees null.
        /// </summary>
        public void AddMessage(int conversationId, EFMessage message)
        {
            try
            {
                EFConversation conversationItem = context.Conversations.Include(c => c.Messages).First(c => c.ConversationId == conversationId);
                if (conversationItem != null)
                {
                    context.Users.Attach(message.Author);
                    conversationItem.Messages.Add(message);
                    context.SaveChanges();
                }
            }catch(Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns null when the id does not exist and an empty list when the conversation has no
        /// messages. The existence check and the load are two separate queries.
        /// </summary>
        public List<EFMessage> GetMessagesForConversation(int conversationId)
        {
            if (context.Conversations.Any(conv => conv.ConversationId == conversationId))
            {
                return context.Conversations.Include(conv => conv.Messages).First(conv => conv.ConversationId == conversationId).Messages.ToList();
            }

            else return null;
        }

        /// <summary>
        /// Entity Framework's AddOrUpdate matches each item by primary key, inserting unknown ones
        /// and updating existing ones, then one SaveChanges writes them all.
        /// </summary>
        public void AddOrUpdate(List<EFConversation> items)
        {
            context.Conversations.AddOrUpdate(items.ToArray());
            context.SaveChanges();
        }

        /// <summary>
        /// Untracked query of conversations in which the user is a participant, with author,
        /// participants, readings and messages included and newest first. Shared by the paged list
        /// and the count, so both see the same filter.
        /// </summary>
        private IQueryable<EFConversation> LastConversations(string userId)
        {
            return context.Conversations.AsNoTracking()
                .Include(c => c.Author)
                .Include(c => c.Participants)
                .Include(c => c.Readings)
                .Include(c => c.Messages)
                .Where(c => c.Participants.Any(p => p.UserRefId == userId))
                .OrderByDescending(c => c.TimeStarted);
        }

        /// <summary>
        /// DateTime.AddMonths clamps to the last valid day, so a day that does not exist in the
        /// previous month lands on that month's last day.
        /// </summary>
        public List<EFConversation> GetLastConversations(string userId)
        {
            DateTime oneMonthPrior = DateTime.UtcNow.AddMonths(-1);
            List<int> selectedIds = null;
            // PostgreSQL needs double-quoted identifiers to keep their mixed case and uses the dbo
            // schema. SQL Server uses bracket quoting. Both queries select the ids of
            // conversations the user takes part in that started after the cutoff, with @p0 and @p1
            // bound positionally to userId and the cutoff.
            if (context is PostgreMessengerContext)
            {
                selectedIds = context.Database.SqlQuery<int>(@"
                  SELECT ""EFConversation"".""ConversationId""
                          FROM dbo.""EFConversation""
                          INNER JOIN dbo.""EFUserConversation"" ON ""EFUserConversation"".""ConversationRefId"" = ""ConversationId""
                  WHERE ""EFUserConversation"".""UserRefId"" = @p0
                   AND ""EFConversation"".""TimeStarted"" > @p1;", userId, oneMonthPrior).ToList();
            }
            else
            {
                selectedIds = context.Database.SqlQuery<int>(@"
                  SELECT [EFConversation].[ConversationId]
                          FROM [EFConversation]
                          INNER JOIN[EFUserConversation] ON [EFUserConversation].ConversationRefId = ConversationId
                  WHERE[EFUserConversation].UserRefId = @p0
                   AND [EFConversation].[TimeStarted] > @p1;", userId, oneMonthPrior).ToList();
            }

            // The id list becomes an IN filter. The projection loads only scalar fields,
            // participant ids and readings. ToList ends the database query, and the second Select
            // builds detached EFConversation objects in memory, because entity types cannot be
            // constructed inside a LINQ to Entities query. Messages are not loaded on the results.
            var entities = context.Conversations.AsNoTracking()
                .Where(c => selectedIds.Contains(c.ConversationId)).Select(comp => new
                {
                    id = comp.ConversationId,
                    authorId = comp.Author_UserId,
                    date = comp.TimeStarted,
                    lastInter = comp.LastInteractionTime,
                    part = comp.Participants.Select(p => p.UserRefId),
                    read = comp.Readings.Select(r => r),
                    status = comp.Status,
                    mcount = comp.MessagesCount,
                }).ToList().Select(m => new EFConversation
                {
                    ConversationId = m.id,
                    Author_UserId = m.authorId,
                    TimeStarted = m.date,
                    MessagesCount = m.mcount,
                    LastInteractionTime = m.lastInter,
                    Readings = m.read.ToList(),
                    Status = m.status,
                    ParticipantsIds = m.part.ToList()
                }).ToList();

            return entities;
        }

        /// <summary>
        /// Deletes the reading row that links this user to this conversation, straight in the
        /// database; a tracked EFReceiving for that pair is not updated.
        /// </summary>
        public void RemoveConversationReading(int conversationId, string userId)
        {
            if (context is PostgreMessengerContext)
            {
                context.Database.ExecuteSqlCommand(@"DELETE FROM dbo.""EFReceiving"" 
                                                 WHERE ""EFConversation_ConversationId"" = @p0 AND ""Reader_UserId"" = @p1", conversationId, userId);
            }
            else
            {
                context.Database.ExecuteSqlCommand(@"DELETE FROM [EFReceiving] 
                                                 WHERE EFConversation_ConversationId = @p0 AND Reader_UserId = @p1", conversationId, userId);
            }
        }

        /// <summary>
        /// Sets the user's participation row to active. PostgreSQL takes the boolean literal true,
        /// SQL Server a bit value of 1. If the user has no row in the conversation, nothing
        /// changes.
        /// </summary>
        public void JoinConversation(int conversationId, string userId)
        {
            if (context is PostgreMessengerContext)
            {
                context.Database.ExecuteSqlCommand(@"UPDATE dbo.""EFUserConversation""
                                                 SET ""IsActive"" = true 
                                                 WHERE ""ConversationRefId"" = @p0 AND ""UserRefId"" = @p1", conversationId, userId);
            }
            else
            {
                context.Database.ExecuteSqlCommand(@"UPDATE [EFUserConversation] 
                                                 SET IsActive = 1 
                                                 WHERE ConversationRefId = @p0 AND UserRefId = @p1", conversationId, userId);
            }
        }

        /// <summary>
        /// Mirror of JoinConversation that sets IsActive to false (0 on SQL Server).
        /// </summary>
        public void LeaveConversation(int conversationId, string userId)
        {
            if (context is PostgreMessengerContext)
            {
                context.Database.ExecuteSqlCommand(@"UPDATE dbo.""EFUserConversation""
                                                 SET ""IsActive"" = false
                                                 WHERE ""ConversationRefId"" = @p0 AND ""UserRefId"" = @p1", conversationId, userId);
            }
            else
            {
                context.Database.ExecuteSqlCommand(@"UPDATE [EFUserConversation] 
                                                 SET IsActive = 0
                                                 WHERE ConversationRefId = @p0 AND UserRefId = @p1", conversationId, userId);
            }
        }

        /// <summary>
        /// pageNumber is 1-based: pageNumber 3 with pageSize 20 skips 40 rows and returns rows 41
        /// to 60 of the newest-first list.
        /// </summary>
        public List<EFConversation> GetLastConversations(string userId, int pageSize, int pageNumber)
        {
            return LastConversations(userId)
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize).ToList();
        }

        public int GetLastConversationsCount(string userId)
        {
            return LastConversations(userId).Count();
        }

        /// <summary>
        /// With a limit, ordering by id makes Take pick a stable set, for example the 50 lowest-id
        /// active conversations for limit 50. Without a limit, all active conversations return in
        /// no set order.
        /// </summary>
        public List<EFConversation> GetActiveConversations(int? limit = null)
        {
            if (limit != null)
            {
                return Items.WithParticipants().WithReadings().Where(c => c.Status == ConversationStatus.Active).OrderBy(x => x.ConversationId).Take(limit.Value).ToList();
            }
            return Items.WithParticipants().WithReadings().Where(c => c.Status == ConversationStatus.Active).ToList();
        }

        /// <summary>
        /// The participant list is reduced to a hash by EFConversation.GetParticipantHash and
        /// compared with the stored ParticipantCache. The result is the id of the first active
        /// match, or null when none matches.
        /// </summary>
        public int? GetActiveConversationWithParticipants(List<string> participantsIds)
        {
            string partHash = EFConversation.GetParticipantHash(participantsIds);
            return context.Conversations.FirstOrDefault(x => x.ParticipantCache == partHash && x.Status == ConversationStatus.Active)?.ConversationId;
        }

        /// <summary>
        /// Same hash lookup as above, but the projection pulls the fields needed to rebuild a
        /// detached conversation with participant ids and readings. Returns null when no active
        /// conversation has that participant hash.
        /// </summary>
        public EFConversation GetActiveConversationByParticipants(List<string> participantsIds)
        {
            string partHash = EFConversation.GetParticipantHash(participantsIds);
            var entity = context.Conversations.Select(comp => new
            {
                id = comp.ConversationId,
                authorId = comp.Author_UserId,
                date = comp.TimeStarted,
                lastInter = comp.LastInteractionTime,
                part = comp.Participants.Select(p => p.UserRefId),
                read = comp.Readings.Select(r => r),
                status = comp.Status,
                mcount = comp.MessagesCount,
                pCache = comp.ParticipantCache
            }).FirstOrDefault(c => c.pCache == partHash && c.status == ConversationStatus.Active);
            if (entity != null)
            {
                return new EFConversation()
                {
                    ConversationId = entity.id,
                    Author_UserId = entity.authorId,
                    TimeStarted = entity.date,
                    MessagesCount = entity.mcount,
                    LastInteractionTime = entity.lastInter,
                    Readings = entity.read.ToList(),
                    Status = entity.status,
                    ParticipantsIds = entity.part.ToList()
                };
            }

            return null;
        }

        /// <summary>
        /// Looks up by id only and does not filter on Status, so the returned object carries
        /// whatever status is stored. Returns null for an unknown id.
        /// </summary>
        public EFConversation GetActiveConversationById(int id)
        {
            var entity = context.Conversations.Select(comp => new
            {
                id = comp.ConversationId,
                authorId = comp.Author_UserId,
                date = comp.TimeStarted,
                lastInter = comp.LastInteractionTime,
                part = comp.Participants.Select(p => p.UserRefId),
                read = comp.Readings.Select(r => r),
                status = comp.Status,
                mcount = comp.MessagesCount
            }).FirstOrDefault(x => x.id == id);
            if (entity != null)
            {
                return new EFConversation()
                {
                    ConversationId = entity.id,
                    Author_UserId = entity.authorId,
                    TimeStarted = entity.date,
                    MessagesCount = entity.mcount,
                    LastInteractionTime = entity.lastInter,
                    Readings = entity.read.ToList(),
                    Status = entity.status,
                    ParticipantsIds = entity.part.ToList()
                };
            }
            return null;
        }
        /// <summary>
        /// Returns tracked conversations without related data included, filtered to active ones in
        /// which the user is a participant.
        /// </summary>
        public List<EFConversation> GetActiveConversationByParicipant(string userId)
        {
            return Items.Where(c => c.Participants.Any(p => p.UserRefId == userId) && c.Status == ConversationStatus.Active).ToList();
        }

        /// <summary>
        /// The increment happens inside a single UPDATE statement, so concurrent calls each add one
        /// without reading the count first. LastInteractionTime is set to the current UTC time, and
        /// the text argument is not used in either statement.
        /// </summary>
        public void UpdateLastMessage(int conversationId, string text)
        {
            if (context is PostgreMessengerContext)
            {
                context.Database.ExecuteSqlCommand(@"UPDATE dbo.""EFConversation"" 
                                                 SET ""LastInteractionTime"" = @p0, ""MessagesCount"" = ""MessagesCount"" + 1
                                                 WHERE ""ConversationId"" = @p1", DateTime.UtcNow, conversationId);
            }
            else
            {
                context.Database.ExecuteSqlCommand(@"UPDATE [EFConversation] 
                                                 SET LastInteractionTime = @p0, MessagesCount = MessagesCount + 1
                                                 WHERE ConversationId = @p1", DateTime.UtcNow, conversationId);
            }
        }

        public void MarkMessageReceived(int conversationId, string receiverId, int msgCount)
        {
            if (context is PostgreMessengerContext)
            {
                context.Database.ExecuteSqlCommand(@"UPDATE dbo.""EFReceiving"" 
                                                 SET ""ReceivedMessages"" = @p0
                                                 WHERE ""EFConversation_ConversationId"" = @p1 AND ""Reader_UserId"" = @p2", msgCount, conversationId, receiverId);
            }
            else
            {
                context.Database.ExecuteSqlCommand(@"UPDATE [EFReceiving] 
                                                 SET ReceivedMessages = @p0
                                                 WHERE EFConversation_ConversationId = @p1 AND Reader_UserId = @p2", msgCount, conversationId, receiverId);
            }
        }

        /// <summary>
        /// Sets both the received and the read counters to the same msgCount, since a read message
        /// is also a received one.
        /// </summary>
        public void MarkMessageReaded(int conversationId, string receiverId, int msgCount)
        {
            if (context is PostgreMessengerContext)
            {
                context.Database.ExecuteSqlCommand(@"UPDATE dbo.""EFReceiving"" 
                                                 SET ""ReceivedMessages"" = @p0, ""ReadedMessages"" = @p0
                                                 WHERE ""EFConversation_ConversationId"" = @p1 AND ""Reader_UserId"" = @p2", msgCount, conversationId, receiverId);
            }
            else
            {
                context.Database.ExecuteSqlCommand(@"UPDATE [EFReceiving] 
                                                 SET ReceivedMessages = @p0, ReadedMessages = @p0
                                                 WHERE EFConversation_ConversationId = @p1 AND Reader_UserId = @p2", msgCount, conversationId, receiverId);
            }
        }

        /// <summary>
        /// General form of JoinConversation and LeaveConversation with the flag passed as a
        /// parameter, so the provider converts the bool instead of a literal being written.
        /// </summary>
        public void MarkParticipantActive(int conversationId, string participantId, bool toggle)
        {
            if (context is PostgreMessengerContext)
            {
                context.Database.ExecuteSqlCommand(@"UPDATE dbo.""EFUserConversation"" 
                                                 SET ""IsActive"" = @p0
                                                 WHERE ""ConversationRefId"" = @p1 AND ""UserRefId"" = @p2", toggle, conversationId, participantId);
            }
            else
            {
                context.Database.ExecuteSqlCommand(@"UPDATE [EFUserConversation] 
                                                 SET IsActive = @p0
                                                 WHERE ConversationRefId = @p1 AND UserRefId = @p2", toggle, conversationId, participantId);
            }
        }

        /// <summary>
        /// FirstOrDefault on an int yields 0 for an unknown id, which cannot be told apart from a
        /// conversation with no messages.
        /// </summary>
        public int GetMessageCount(int conversationId)
        {
            return Items.Where(c => c.ConversationId == conversationId).Select(c => c.MessagesCount).FirstOrDefault();
        }

        /// <summary>
        /// Casting to int? makes a missing or inactive conversation return null instead of 0.
        /// </summary>
        public int? GetMessageCountOfActiveConversation(int conversationId)
        {
            return (Items.Where(c => c.ConversationId == conversationId && c.Status == ConversationStatus.Active).Select(c => (int?)c.MessagesCount).FirstOrDefault());
        }

        public List<string> GetParticipantIds(int conversationId)
        {
            // Reads the join rows directly and returns every participant regardless of IsActive.
            return context.EFUserConversation.Where(c => c.ConversationRefId == conversationId).Select(c => c.UserRefId).ToList();
        }
    }
}
