using Bravinex.Communicator.DAL.Concrete;
using System.Data.Entity.Infrastructure;

namespace Bravinex.Communicator.DAL
{
    /// <summary>
    /// Factory used by the design tools to create instances
    /// of the context when needed (i.e. when using EF Migrations).
    /// </summary>
    public class SqlCeDesignTimeContextFactory : IDbContextFactory<MessengerContext>
    {
        /// <summary>
        /// Design tools call this to build the context, so it must not need runtime setup.
        /// </summary>
        public MessengerContext Create()
        {
            // Migrations for the compact database run against whatever this factory returns.
            return Concrete.MessengerContextFactory.CreateSqlCe();
        }
    }
}
