// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe, not served): the provider factory
// that EF and the code find under the invariant name "System.Data.SqlServerCe.4.0".
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Creates the compact stand-in's connections and commands, which wrap Npgsql's: the
    /// "compact database" is a PostgreSQL database named by an ordinary Npgsql connection string.
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        /// <summary>The instance DbProviderFactories hands out.</summary>
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        /// <summary>The invariant name the factory is registered under.</summary>
        public const string InvariantName = "System.Data.SqlServerCe.4.0";

        /// <summary>Creates a factory (the code also creates its own).</summary>
        public SqlCeProviderFactory()
        {
        }

        /// <summary>A new, closed SqlCeConnection.</summary>
        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }

        /// <summary>A new SqlCeCommand.</summary>
        public override DbCommand CreateCommand()
        {
            return new SqlCeCommand();
        }

        /// <summary>A new parameter (an NpgsqlParameter).</summary>
        public override DbParameter CreateParameter()
        {
            return new NpgsqlParameter();
        }

        /// <summary>A builder for the Npgsql connection string the compact connection holds.</summary>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new NpgsqlConnectionStringBuilder();
        }
    }
}
