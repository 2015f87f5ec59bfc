/*
 * Exposes the communicator service's entity sets as LINQ queries. Each property creates a fresh
 * Remote.Linq queryable, and nothing is fetched when a property is read. When the query is
 * enumerated or counted, its expression is sent through the messenger's ExecuteQuery and run by
 * the service. Filters, includes and paging that callers add therefore travel with the expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aqua.Dynamic;
using Remote.Linq;
using Remote.Linq.Expressions;
using Bravinex.Communicator.Common.DBEntities;
using Bravinex.Communicator.Common.Abstract;

namespace Bravinex.Communicator.Management.Models
{
    public class RemoteRepository
    {
        private readonly Func<Expression, IEnumerable<DynamicObject>> _dataProvider;
        private readonly Func<Expression, IEnumerable<EFUser>> _dataProvider2;
        private readonly IDynamicObjectMapper _mapper;
        public RemoteRepository(IServiceMessenger messanger)
        {
            // Only this provider is assigned, and every queryable below goes through it. The
            // messenger passed in must stay usable for as long as queries built here are run.
            _dataProvider = (expression) => messanger.ExecuteQuery(expression);
        }

        public IQueryable<EFUser> Users
        {
            get
            {
                return _dataProvider.Create<EFUser>();
            }
        }

        public IQueryable<EFMessage> Messages
        {
            get
            {
                return _dataProvider.Create<EFMessage>();
            }
        }

        public IQueryable<EFStatement> Statements
        {
            get
            {
                return _dataProvider.Create<EFStatement>();
            }
        }

        public IQueryable<EFConversation> Conversations
        {
            get
            {
                return _dataProvider.Create<EFConversation>();
            }
        }

        public IQueryable<EFWelcomeMessage> WelcomeMessages
        {
            get
            {
                return _dataProvider.Create<EFWelcomeMessage>();
            }
        }
        
        public IQueryable<EFUserGroup> UserGroups
        {
            get
            {
                return _dataProvider.Create<EFUserGroup>();
            }
        }

        public IQueryable<EFOrganizationalUnit> OUs
        {
            get
            {
                return _dataProvider.Create<EFOrganizationalUnit>();
            }
        }
    }
}
