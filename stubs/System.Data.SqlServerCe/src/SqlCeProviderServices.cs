// Stand-in for the EF6 provider for SQL Server Compact 4.0 (EntityFramework.SqlServerCompact, not
// served): hands everything on to the PostgreSQL provider stand-in.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SqlServerCe;
using Npgsql;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// EF6 provider services for the invariant name "System.Data.SqlServerCe.4.0". The manifest,
    /// SQL generation, migrations (its GetService answers the migration SQL generator for this
    /// invariant name) and database create/exists/delete are the PostgreSQL provider's, applied to
    /// the Npgsql connection inside each SqlCeConnection; commands come back as SqlCeCommands.
    /// </summary>
    public sealed class SqlCeProviderServices : NpgsqlServices
    {
        /// <summary>The provider invariant name.</summary>
        public new const string ProviderInvariantName = SqlCeProviderFactory.InvariantName;

        private SqlCeProviderServices()
            : base(ProviderInvariantName)
        {
        }

        /// <summary>The singleton EF reads from the type named in the configuration.</summary>
        public static new SqlCeProviderServices Instance { get; } = new SqlCeProviderServices();

        /// <summary>The PostgreSQL command, wrapped so that it runs on a SqlCeConnection.</summary>
        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(new SqlCeCommand(CreateCommand(commandTree)));
        }

        /// <summary>The Npgsql connection inside a SqlCeConnection.</summary>
        protected override NpgsqlConnection AsNpgsql(DbConnection connection)
        {
            var compact = connection as SqlCeConnection;
            return compact != null ? compact.Inner : base.AsNpgsql(connection);
        }
    }
}
