/*
 * Gives EF6 design-time tools, such as migrations, a PostgreSQL messenger context built by the
 * shared MessengerContextFactory.
 */
using Bravinex.Communicator.DAL.Concrete;
using System.Data.Entity.Infrastructure;

namespace Bravinex.Communicator.DAL
{
    public class NpgSqlDesignTimeContextFactory : IDbContextFactory<PostgreMessengerContext>
    {
        public PostgreMessengerContext Create()
        {
            return MessengerContextFactory.CreatePostgreSql();
        }
    }
}
