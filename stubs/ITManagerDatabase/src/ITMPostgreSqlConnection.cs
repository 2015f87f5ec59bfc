// Stand-in for the SQL Server connection of ITManager's database (another product's, not
// available): LINQ to SQL on Mono (System.Data.Linq, Microsoft's SqlProvider) speaks only SQL
// Server's dialect and, given a connection string, always opens a SqlConnection; this connection
// takes the same connection string, reaches the PostgreSQL stand-in database
// (stubs/ITManagerDatabase/itmanager.sql) through Npgsql, and hands LINQ to SQL commands that
// rewrite its SQL (see ITMPostgreSqlCommand).
using System;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace ITManagerDatabase
{
    /// <summary>
    /// A connection to ITManager's database for ITMContext: new ITMContext(...) hands
    /// <c>new ITMPostgreSqlConnection(connectionString)</c> to DataContext. The connection string is
    /// SQL Server's, as ITMUserAcquirerParameters.ToConnectionString() makes it (see
    /// ToNpgsqlConnectionString).
    /// </summary>
    public sealed class ITMPostgreSqlConnection : DbConnection
    {
        /// <summary>
        /// What ServerVersion reports, whatever PostgreSQL's version is: SQL Server 2008's, so that
        /// LINQ to SQL always writes the SQL that ITMPostgreSqlCommand rewrites (TOP (n),
        /// SCOPE_IDENTITY()).
        /// </summary>
        public const string ReportedServerVersion = "10.00.1600";

        private string connectionString = "";

        /// <summary>
        /// A closed connection for the given SQL Server connection string.
        /// </summary>
        public ITMPostgreSqlConnection(string connectionString)
        {
            this.Inner = new NpgsqlConnection();
            this.Inner.StateChange += (sender, e) => this.OnStateChange(e);
            this.ConnectionString = connectionString;
        }

        /// <summary>
        /// The wrapped Npgsql connection.
        /// </summary>
        public NpgsqlConnection Inner { get; }

        /// <summary>
        /// The SQL Server connection string as given; the wrapped connection gets it turned into
        /// Npgsql's.
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                return this.connectionString;
            }
            set
            {
                this.connectionString = value ?? "";
                this.Inner.ConnectionString = ToNpgsqlConnectionString(this.connectionString);
            }
        }

        public override string Database => this.Inner.Database;

        public override string DataSource => this.Inner.DataSource;

        public override string ServerVersion => ReportedServerVersion;

        public override ConnectionState State => this.Inner.State;

        public override int ConnectionTimeout => this.Inner.ConnectionTimeout;

        public override void Open()
        {
            this.Inner.Open();
        }

        public override void Close()
        {
            this.Inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            this.Inner.ChangeDatabase(databaseName);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new ITMPostgreSqlTransaction(this, this.Inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new ITMPostgreSqlCommand(this.Inner.CreateCommand()) { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Inner.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Turns a SQL Server connection string into Npgsql's: Server (or Data Source) "host",
        /// "host,port" or "tcp:host,port" gives Host and Port ("host\instance" drops the instance,
        /// "." and "(local)" mean localhost); Database or Initial Catalog, User Id or UID, and
        /// Password or PWD keep their values. Any other entry goes to Npgsql as it is (so Port or
        /// Search Path may be given too), and without a Search Path "dbo,public" is used, so that
        /// unqualified names find SQL Server's default schema dbo first. For example
        /// "Server=db1,5433;Database=itm;User Id=reader;Password=x" reaches database itm at db1,
        /// port 5433, as reader.
        /// </summary>
        public static string ToNpgsqlConnectionString(string sqlServerConnectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = sqlServerConnectionString ?? "" };
            var builder = new NpgsqlConnectionStringBuilder();
            foreach (string key in given.Keys)
            {
                var value = Convert.ToString(given[key]);
                switch (key.Replace(" ", "").ToLowerInvariant())
                {
                    case "server":
                    case "datasource":
                    case "address":
                    case "addr":
                    case "networkaddress":
                        SetHostAndPort(builder, value);
                        break;
                    case "database":
                    case "initialcatalog":
                        builder.Database = value;
                        break;
                    case "userid":
                    case "uid":
                    case "user":
                    case "username":
                        builder.Username = value;
                        break;
                    case "password":
                    case "pwd":
                        builder.Password = value;
                        break;
                    default:
                        builder[key] = value;
                        break;
                }
            }

            if (string.IsNullOrEmpty(builder.SearchPath))
            {
                builder.SearchPath = "dbo,public";
            }

            return builder.ConnectionString;
        }

        private static void SetHostAndPort(NpgsqlConnectionStringBuilder builder, string server)
        {
            var host = (server ?? "").Trim();
            if (host.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
            {
                host = host.Substring(4);
            }

            var comma = host.IndexOf(',');
            if (comma >= 0)
            {
                builder.Port = int.Parse(host.Substring(comma + 1).Trim());
                host = host.Substring(0, comma).Trim();
            }

            var backslash = host.IndexOf('\\');
            if (backslash >= 0)
            {
                host = host.Substring(0, backslash);
            }

            if (host == "." || host.Equals("(local)", StringComparison.OrdinalIgnoreCase))
            {
                host = "localhost";
            }

            builder.Host = host;
        }
    }

    /// <summary>
    /// A transaction of an ITMPostgreSqlConnection, wrapping Npgsql's; its Connection is the
    /// wrapper, as LINQ to SQL checks.
    /// </summary>
    public sealed class ITMPostgreSqlTransaction : DbTransaction
    {
        private readonly ITMPostgreSqlConnection connection;

        internal ITMPostgreSqlTransaction(ITMPostgreSqlConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            this.Inner = inner;
        }

        /// <summary>
        /// The wrapped Npgsql transaction.
        /// </summary>
        public NpgsqlTransaction Inner { get; }

        public override IsolationLevel IsolationLevel => this.Inner.IsolationLevel;

        /// <summary>
        /// The wrapper connection, or null once the transaction has ended.
        /// </summary>
        protected override DbConnection DbConnection => this.Inner.Connection == null ? null : this.connection;

        public override void Commit()
        {
            this.Inner.Commit();
        }

        public override void Rollback()
        {
            this.Inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
