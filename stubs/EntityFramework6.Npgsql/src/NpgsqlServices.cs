// Stand-in for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql, not served): the provider
// services EF asks for the invariant name "Npgsql".
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;

namespace Npgsql
{
    /// <summary>
    /// EF6 provider services for PostgreSQL over Npgsql: manifest, command definitions, database
    /// create/exists/delete, and (through GetService) the migration SQL generator and the table
    /// existence checker, so that no DbConfiguration has to name them.
    /// </summary>
    public class NpgsqlServices : DbProviderServices
    {
        /// <summary>The provider invariant name.</summary>
        public const string ProviderInvariantName = "Npgsql";

        /// <summary>The maintenance database used to create, list and drop databases.</summary>
        public const string MaintenanceDatabase = "postgres";

        /// <summary>The singleton EF reads from the type named in the configuration.</summary>
        public static NpgsqlServices Instance { get; } = new NpgsqlServices(ProviderInvariantName);

        /// <summary>
        /// Creates the services and registers the migration SQL generator and table existence
        /// checker under the given invariant name.
        /// </summary>
        protected NpgsqlServices(string invariantName)
        {
            AddDependencyResolver(new SingletonDependencyResolver<Func<MigrationSqlGenerator>>(() => new NpgsqlMigrationSqlGenerator(), invariantName));
            AddDependencyResolver(new SingletonDependencyResolver<TableExistenceChecker>(new NpgsqlTableExistenceChecker(), invariantName));
        }

        /// <summary>Writes the command for a command tree, with typed Npgsql parameters.</summary>
        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(CreateCommand(commandTree));
        }

        /// <summary>Builds the NpgsqlCommand (text and parameters) for a command tree.</summary>
        public static NpgsqlCommand CreateCommand(DbCommandTree commandTree)
        {
            if (commandTree == null)
            {
                throw new ArgumentNullException(nameof(commandTree));
            }
            List<NpgsqlParameter> parameters;
            var command = new NpgsqlCommand(NpgsqlSqlGenerator.Generate(commandTree, commandTree is DbModificationCommandTree, out parameters));
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(new NpgsqlParameter(parameter.Key, NpgsqlTypeNames.DbType(parameter.Value)));
            }
            foreach (var parameter in parameters)
            {
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>The manifest token: the server version, e.g. "15.4".</summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            var npgsql = AsNpgsql(connection);
            if (npgsql.State == System.Data.ConnectionState.Open)
            {
                return Token(npgsql);
            }
            try
            {
                using (var probe = npgsql.CloneWith(npgsql.ConnectionString))
                {
                    probe.Open();
                    return Token(probe);
                }
            }
            catch (PostgresException e) when (e.SqlState == "3D000")
            {
                // The database does not exist yet (migrations will create it): ask the server.
                using (var probe = OpenMaintenance(npgsql))
                {
                    return Token(probe);
                }
            }
        }

        /// <summary>The manifest; the same mapping serves every server version.</summary>
        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest(manifestToken);
        }

        /// <summary>CREATE DATABASE through the maintenance database.</summary>
        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var npgsql = AsNpgsql(connection);
            var database = DatabaseName(npgsql);
            using (var maintenance = OpenMaintenance(npgsql))
            {
                Execute(maintenance, "CREATE DATABASE " + NpgsqlTypeNames.Quote(database), commandTimeout);
            }
        }

        /// <summary>Whether the connection's database exists.</summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var npgsql = AsNpgsql(connection);
            if (npgsql.State == System.Data.ConnectionState.Open)
            {
                return true;
            }
            try
            {
                using (var probe = npgsql.CloneWith(npgsql.ConnectionString))
                {
                    probe.Open();
                    return true;
                }
            }
            catch (PostgresException e) when (e.SqlState == "3D000")
            {
                return false;
            }
        }

        /// <summary>DROP DATABASE (forcing other sessions off on PostgreSQL 13 and later).</summary>
        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var npgsql = AsNpgsql(connection);
            var database = DatabaseName(npgsql);
            if (npgsql.State != System.Data.ConnectionState.Closed)
            {
                npgsql.Close();
            }
            NpgsqlConnection.ClearPool(npgsql);
            using (var maintenance = OpenMaintenance(npgsql))
            {
                var force = maintenance.PostgreSqlVersion.Major >= 13 ? " WITH (FORCE)" : "";
                Execute(maintenance, "DROP DATABASE " + NpgsqlTypeNames.Quote(database) + force, commandTimeout);
            }
        }

        /// <summary>Unwraps the connection EF hands over; wrappers may override it.</summary>
        protected virtual NpgsqlConnection AsNpgsql(DbConnection connection)
        {
            var npgsql = connection as NpgsqlConnection;
            if (npgsql == null)
            {
                throw new ArgumentException("The PostgreSQL provider needs an NpgsqlConnection, not " + (connection == null ? "null" : connection.GetType().FullName) + ".", nameof(connection));
            }
            return npgsql;
        }

        private static string Token(NpgsqlConnection connection)
        {
            var version = connection.PostgreSqlVersion;
            return version.Major.ToString(CultureInfo.InvariantCulture) + "." + Math.Max(0, version.Minor).ToString(CultureInfo.InvariantCulture);
        }

        private static string DatabaseName(NpgsqlConnection connection)
        {
            var database = new NpgsqlConnectionStringBuilder(connection.ConnectionString).Database;
            if (string.IsNullOrEmpty(database))
            {
                throw new InvalidOperationException("The connection string names no Database.");
            }
            return database;
        }

        private static NpgsqlConnection OpenMaintenance(NpgsqlConnection connection)
        {
            var builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString)
            {
                Database = MaintenanceDatabase,
                Pooling = false,
            };
            // CloneWith keeps the password, which ConnectionString no longer shows once opened.
            var maintenance = connection.CloneWith(builder.ConnectionString);
            maintenance.Open();
            return maintenance;
        }

        private static void Execute(NpgsqlConnection connection, string sql, int? commandTimeout)
        {
            using (var command = new NpgsqlCommand(sql, connection))
            {
                if (commandTimeout.HasValue)
                {
                    command.CommandTimeout = commandTimeout.Value;
                }
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Tells database initializers whether any model table already exists, so that an existing
    /// empty database is filled rather than taken as up to date.
    /// </summary>
    public class NpgsqlTableExistenceChecker : TableExistenceChecker
    {
        /// <summary>Looks the model tables up in information_schema.tables.</summary>
        public override bool AnyModelTableExistsInDatabase(System.Data.Entity.Core.Objects.ObjectContext context, DbConnection connection, IEnumerable<EntitySet> modelTables, string edmMetadataContextTableName)
        {
            var tables = modelTables.Select(t => (t.Schema ?? "public") + "." + GetTableName(t)).ToList();
            tables.Add("dbo." + edmMetadataContextTableName);
            var wasClosed = connection.State == System.Data.ConnectionState.Closed;
            if (wasClosed)
            {
                connection.Open();
            }
            try
            {
                using (var command = connection.CreateCommand())
                {
                    var names = new List<string>();
                    for (var i = 0; i < tables.Count; i++)
                    {
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = "t" + i.ToString(CultureInfo.InvariantCulture);
                        parameter.Value = tables[i];
                        command.Parameters.Add(parameter);
                        names.Add("@" + parameter.ParameterName);
                    }
                    command.CommandText = "SELECT count(*) FROM information_schema.tables WHERE table_schema || '.' || table_name IN (" + string.Join(", ", names) + ")";
                    return Convert.ToInt64(command.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                }
            }
            finally
            {
                if (wasClosed)
                {
                    connection.Close();
                }
            }
        }
    }
}
