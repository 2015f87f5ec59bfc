/*
 * Gives each repository its own MessengerContext, created by the factory on construction; derived
 * repositories stage changes on it, SaveChanges or SaveChangesAsync commits them, and Dispose
 * releases it.
 */
using System;
using System.Threading.Tasks;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class BaseRepository : IDisposable
    {
        #region Properties
        public MessengerContext context;
        private System.Diagnostics.Stopwatch watch;

        #endregion

        #region Public

        public BaseRepository()
        {
            this.context = MessengerContextFactory.Create();
        }

        public void SaveChanges()
        {
            
            this.context.SaveChanges();
            
        }

        public Task SaveChangesAsync()
        {
            return this.context.SaveChangesAsync();
        }

        public void Dispose()
        {

            this.context.Dispose();
            // After this, any later save call on the same instance throws NullReferenceException.
            this.context = null;
        }

        #endregion

    }
}
