using System.Collections.Generic;
using System.Linq;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.DAL.Abstract;
using System.Data.Entity.Migrations;

namespace Bravinex.Communicator.DAL.Concrete
{
    /// <summary>
    /// Concrete implementation of <see cref="IBaseRepository{EFMessage}"/> for messages.
    /// </summary>
    public partial class EFMessageRepository : BaseRepository, IBaseRepository<EFMessage>
    {
        #region IBaseRepository Members

        /// <summary>
        /// Store new message.
        /// </summary>
        /// <param name="item">message to store.</param>
        public void Add(EFMessage item)
        {
            // A null author is allowed; otherwise the author is attached so the existing user is
            // not inserted again.
            if(item.Author != null)
            {
                context.Users.Attach(item.Author);
            }
            // Only stages the insert; the caller must call SaveChanges on the shared context.
            context.Messages.Add(item);
        }

        /// <summary>
        /// Add new or update existing ones.
        /// </summary>
        /// <param name="items">Messages to be stored.</param>
        public void AddOrUpdate(List<EFMessage> items)
        {
            // Upserts the messages passed in through the items parameter.
            context.Messages.AddOrUpdate(items.ToArray());
            context.SaveChanges();
        }

        /// <summary>
        /// Retrieve message by its id.
        /// </summary>
        /// <param name="Id">message id.</param>
        /// <returns>The matching instance.</returns>
        public EFMessage GetById(int Id)
        {
            // First throws when no message has this id.
            return context.Messages.First(u => u.MessageId == Id);
        }

        /// <summary>
        /// Remove message.
        /// </summary>
        /// <param name="item">Message to remove.</param>
        public void Remove(EFMessage item)
        {
            // A detached message must be attached before Remove, and SaveChanges deletes it
            // immediately.
            context.Messages.Attach(item);
            context.Messages.Remove(item);
            context.SaveChanges();
        }

        #endregion

        #region Message Query Members

        /// <summary>
        /// Retrieve messages by conversation id.
        /// </summary>
        /// <param name="conversationId">conversation's id.</param>
        /// <returns>Collection of messages.</returns>
        public List<EFMessage> GetByConversationId(int conversationId)
        {
            // Ordered by MessageId so messages come back in insertion order, assuming ids increase
            // with each insert.
            return context.Messages
                .Where(c => c.EFConversation_ConversationId == conversationId).OrderBy(c=>c.MessageId).ToList();
        }
        #endregion
    }
}
