/*
 * Entity Framework configuration class whose construction runs ServerData.GetPath.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class MyDBConfiguration : DbConfiguration
    {
        /// <summary>
        /// Entity Framework creates this when it first needs configuration for a context in this
        /// assembly.
        /// </summary>
        public MyDBConfiguration()
        {
            Bravinex.Communicator.Common.Tools.ServerData.GetPath();
        }
    }
}
