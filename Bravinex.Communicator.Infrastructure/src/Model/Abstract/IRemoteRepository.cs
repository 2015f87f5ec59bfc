/*
 * Exposes users, messages, statements and conversations as IQueryable, so callers' filters compose
 * into a query that runs only when enumerated.
 */
using System.Linq;
using Bravinex.Communicator.Common.DBEntities;

namespace Bravinex.Communicator.Infrastructure.Model.Abstract
{
    public interface IRemoteRepository
    {
        IQueryable<EFUser> Users { get; }
        IQueryable<EFMessage> Messages { get; }
        IQueryable<EFStatement> Statements { get; }
        IQueryable<EFConversation> Conversations { get; }
    }
}
