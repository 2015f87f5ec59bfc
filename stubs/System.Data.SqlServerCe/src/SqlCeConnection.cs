// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe, not served): a connection that
// wraps an NpgsqlConnection to the compact context's own PostgreSQL database.
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to the compact stand-in's database. Its connection string is an Npgsql one;
    /// when it names no search path, "dbo, public" is used so that the compact dialect's
    /// unqualified table names find the tables EF keeps in schema dbo.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = "";

        /// <summary>Creates a closed connection without a connection string.</summary>
        public SqlCeConnection()
        {
            Inner = new NpgsqlConnection();
            Inner.StateChange += (sender, e) => OnStateChange(e);
        }

        /// <summary>Creates a closed connection for the given Npgsql connection string.</summary>
        public SqlCeConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        /// <summary>The wrapped Npgsql connection.</summary>
        public NpgsqlConnection Inner { get; }

        /// <summary>The connection string as given.</summary>
        public override string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                _connectionString = value ?? "";
                if (_connectionString.Length == 0)
                {
                    Inner.ConnectionString = "";
                    return;
                }
                var builder = new NpgsqlConnectionStringBuilder(_connectionString);
                if (string.IsNullOrEmpty(builder.SearchPath))
                {
                    builder.SearchPath = "dbo,public";
                }
                Inner.ConnectionString = builder.ConnectionString;
            }
        }

        /// <summary>The database name.</summary>
        public override string Database => Inner.Database;

        /// <summary>The server host.</summary>
        public override string DataSource => Inner.DataSource;

        /// <summary>The server version (open connections only).</summary>
        public override string ServerVersion => Inner.ServerVersion;

        /// <summary>The connection state.</summary>
        public override ConnectionState State => Inner.State;

        /// <summary>The connection timeout.</summary>
        public override int ConnectionTimeout => Inner.ConnectionTimeout;

        /// <summary>Reports the compact factory, so EF sees the compact invariant name.</summary>
        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        /// <summary>Opens the wrapped connection.</summary>
        public override void Open()
        {
            Inner.Open();
        }

        /// <summary>Closes the wrapped connection.</summary>
        public override void Close()
        {
            Inner.Close();
        }

        /// <summary>Switches database on the wrapped connection.</summary>
        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        /// <summary>Enlists the wrapped connection in a System.Transactions transaction.</summary>
        public override void EnlistTransaction(Transactions.Transaction transaction)
        {
            Inner.EnlistTransaction(transaction);
        }

        /// <summary>Begins a transaction on the wrapped connection.</summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));
        }

        /// <summary>A command on this connection.</summary>
        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        /// <summary>Disposes the wrapped connection.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A transaction of a SqlCeConnection, wrapping the Npgsql one.</summary>
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;

        internal SqlCeTransaction(SqlCeConnection connection, NpgsqlTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        /// <summary>The wrapped Npgsql transaction.</summary>
        public NpgsqlTransaction Inner { get; }

        /// <summary>The isolation level.</summary>
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;

        /// <summary>The owning connection (the wrapper, as EF expects).</summary>
        protected override DbConnection DbConnection => Inner.Connection == null ? null : _connection;

        /// <summary>Commits.</summary>
        public override void Commit()
        {
            Inner.Commit();
        }

        /// <summary>Rolls back.</summary>
        public override void Rollback()
        {
            Inner.Rollback();
        }

        /// <summary>Disposes the wrapped transaction.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
