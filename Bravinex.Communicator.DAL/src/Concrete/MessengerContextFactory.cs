/*
 * Chooses which concrete MessengerContext to build from a provider set once at startup, and
 * resolves a connection to its ADO.NET provider factory. Initialize should run before Create so
 * that Provider is set and the DataDirectory value used in connection strings points at the path
 * from ServerData. Create then returns a SQL Server Compact or PostgreSQL context, while the two
 * typed methods ignore Provider.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Linq;
using Bravinex.Communicator.Common.Tools;

namespace Bravinex.Communicator.DAL.Concrete
{
    public class MessengerContextFactory
    {
        /// <summary>
        /// Static and shared by every caller in the process; only Initialize writes it.
        /// </summary>
        public static Provider Provider { get; private set; }
        Type _Hack = typeof(SqlProviderServices);
       
        public static void Initialize(Provider provider)
        {
            Provider = provider;
            AppDomain.CurrentDomain.SetData("DataDirectory", ServerData.GetPath());
        }

        public static MessengerContext Create()
        {
            // Any provider value other than SqlCompact, including an unset one, yields the PostgreSQL
            // context.
            if (Provider == Provider.SqlCompact)
                return new SqlCeMessengerContext();
            return new PostgreMessengerContext();
        }

        public static PostgreMessengerContext CreatePostgreSql()
        {
            return new PostgreMessengerContext();
        }

        public static SqlCeMessengerContext CreateSqlCe()
        {
            return new SqlCeMessengerContext();
        }
    }

    class CodeBasedDbProviderFactoryResolver : System.Data.Entity.Infrastructure.IDbProviderFactoryResolver
    {
        /// <summary>
        /// A single factory instance per resolver, returned for every SQL Server Compact
        /// connection.
        /// </summary>
        private readonly System.Data.Common.DbProviderFactory sqlServerCeDbProviderFactory =
            new System.Data.SqlServerCe.SqlCeProviderFactory();

        /// <summary>
        /// Picks the factory from the name of the connection type's assembly: SQL Server Compact
        /// connections get the SqlCe factory, Entity Framework entity connections get the
        /// EntityClient factory, and any other connection yields null.
        /// </summary>
        public System.Data.Common.DbProviderFactory ResolveProviderFactory(System.Data.Common.DbConnection connection)
        {
            var assembly = connection.GetType().Assembly;
            if (assembly.FullName.Contains("System.Data.SqlServerCe"))
            {
                return sqlServerCeDbProviderFactory;
            }
            else if (assembly.FullName.Contains("EntityFramework"))
            {
                return System.Data.Entity.Core.EntityClient.EntityProviderFactory.Instance;
            }

            return null;
        }
    }
}
