// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe, not served): a command that wraps
// an NpgsqlCommand and turns the compact dialect's identifiers ([Name], bare Name) into "Name".
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A command on a SqlCeConnection. Its text may use SQL Server Compact's [Name] identifiers and
    /// bare mixed-case names, which are rewritten to PostgreSQL's "Name" (see RewriteBrackets);
    /// parameters are Npgsql's, named @p0 and so on. Commands that EF generates are PostgreSQL
    /// already and are not rewritten.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand, ICloneable
    {
        private string _commandText = "";
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;

        /// <summary>Creates an empty command.</summary>
        public SqlCeCommand()
            : this(new NpgsqlCommand())
        {
        }

        /// <summary>Creates a command with the given text.</summary>
        public SqlCeCommand(string commandText)
            : this()
        {
            CommandText = commandText;
        }

        /// <summary>Wraps an Npgsql command whose text is already PostgreSQL.</summary>
        public SqlCeCommand(NpgsqlCommand inner)
        {
            Inner = inner;
            _commandText = inner.CommandText ?? "";
        }

        /// <summary>The wrapped Npgsql command.</summary>
        public NpgsqlCommand Inner { get; }

        /// <summary>The command text as given; the wrapped command gets it rewritten.</summary>
        public override string CommandText
        {
            get
            {
                return _commandText;
            }
            set
            {
                _commandText = value ?? "";
                Inner.CommandText = RewriteBrackets(_commandText);
            }
        }

        /// <summary>The command timeout in seconds.</summary>
        public override int CommandTimeout
        {
            get { return Inner.CommandTimeout; }
            set { Inner.CommandTimeout = value; }
        }

        /// <summary>The command type.</summary>
        public override CommandType CommandType
        {
            get { return Inner.CommandType; }
            set { Inner.CommandType = value; }
        }

        /// <summary>How results update a DataRow.</summary>
        public override UpdateRowSource UpdatedRowSource
        {
            get { return Inner.UpdatedRowSource; }
            set { Inner.UpdatedRowSource = value; }
        }

        /// <summary>Whether designers show the command.</summary>
        public override bool DesignTimeVisible
        {
            get { return Inner.DesignTimeVisible; }
            set { Inner.DesignTimeVisible = value; }
        }

        /// <summary>The connection (a SqlCeConnection).</summary>
        protected override DbConnection DbConnection
        {
            get
            {
                return _connection;
            }
            set
            {
                if (value != null && !(value is SqlCeConnection))
                {
                    throw new ArgumentException("A SqlCeCommand needs a SqlCeConnection.", nameof(value));
                }
                _connection = (SqlCeConnection)value;
                Inner.Connection = _connection?.Inner;
            }
        }

        /// <summary>The transaction (a SqlCeTransaction).</summary>
        protected override DbTransaction DbTransaction
        {
            get
            {
                return _transaction;
            }
            set
            {
                if (value != null && !(value is SqlCeTransaction))
                {
                    throw new ArgumentException("A SqlCeCommand needs a SqlCeTransaction.", nameof(value));
                }
                _transaction = (SqlCeTransaction)value;
                Inner.Transaction = _transaction?.Inner;
            }
        }

        /// <summary>The parameters (Npgsql's collection).</summary>
        protected override DbParameterCollection DbParameterCollection => Inner.Parameters;

        /// <summary>Cancels the running command.</summary>
        public override void Cancel()
        {
            Inner.Cancel();
        }

        /// <summary>Runs the command and returns the number of rows affected.</summary>
        public override int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        /// <summary>Runs the command and returns the first column of the first row.</summary>
        public override object ExecuteScalar()
        {
            return Inner.ExecuteScalar();
        }

        /// <summary>Runs the command asynchronously.</summary>
        public override Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken)
        {
            return Inner.ExecuteNonQueryAsync(cancellationToken);
        }

        /// <summary>Runs the command asynchronously and returns the first value.</summary>
        public override Task<object> ExecuteScalarAsync(CancellationToken cancellationToken)
        {
            return Inner.ExecuteScalarAsync(cancellationToken);
        }

        /// <summary>Prepares the wrapped command.</summary>
        public override void Prepare()
        {
            Inner.Prepare();
        }

        /// <summary>A copy of the command (EF clones command definitions).</summary>
        public object Clone()
        {
            var clone = new SqlCeCommand(Inner.Clone());
            clone._commandText = _commandText;
            clone._connection = _connection;
            clone._transaction = _transaction;
            return clone;
        }

        /// <summary>Creates a parameter (an NpgsqlParameter).</summary>
        protected override DbParameter CreateDbParameter()
        {
            return Inner.CreateParameter();
        }

        /// <summary>Runs the command and returns Npgsql's reader.</summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Inner.ExecuteReader(behavior);
        }

        /// <summary>Runs the command asynchronously and returns Npgsql's reader.</summary>
        protected override async Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken cancellationToken)
        {
            return await Inner.ExecuteReaderAsync(behavior, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Disposes the wrapped command.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }

        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "all", "and", "as", "asc", "between", "by", "case", "cross", "delete", "desc", "distinct", "else",
            "end", "exists", "false", "from", "full", "group", "having", "in", "inner", "insert", "into", "is",
            "join", "left", "like", "limit", "not", "null", "offset", "on", "or", "order", "outer", "right",
            "select", "set", "then", "true", "union", "update", "values", "when", "where",
        };

        /// <summary>
        /// Rewrites the compact dialect to PostgreSQL's: [Name] becomes "Name" ("]]" inside brackets
        /// stands for "]"), and a bare identifier written in mixed case (ConversationId, but not
        /// SELECT, count or a function name followed by "(") is quoted, since SQL Server Compact
        /// matches names without regard to case and PostgreSQL folds bare names to lower case; a
        /// bit literal 0 or 1 right after "=" or "&lt;&gt;" becomes '0' or '1', which PostgreSQL
        /// reads as a boolean or a number as the other side needs.
        /// '...' literals, "..." names, $$...$$ bodies, @parameters and comments are left alone.
        /// </summary>
        public static string RewriteBrackets(string sql)
        {
            var sb = new StringBuilder(sql.Length + 16);
            var i = 0;
            while (i < sql.Length)
            {
                var c = sql[i];
                if (c == '\'' || c == '"')
                {
                    var end = i + 1;
                    while (end < sql.Length)
                    {
                        if (sql[end] == c)
                        {
                            if (end + 1 < sql.Length && sql[end + 1] == c)
                            {
                                end += 2;
                                continue;
                            }
                            break;
                        }
                        end++;
                    }
                    end = Math.Min(end, sql.Length - 1);
                    sb.Append(sql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '$' && i + 1 < sql.Length && sql[i + 1] == '$')
                {
                    var end = sql.IndexOf("$$", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    var end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length : end;
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '[')
                {
                    var name = new StringBuilder();
                    var end = i + 1;
                    while (end < sql.Length)
                    {
                        if (sql[end] == ']')
                        {
                            if (end + 1 < sql.Length && sql[end + 1] == ']')
                            {
                                name.Append(']');
                                end += 2;
                                continue;
                            }
                            break;
                        }
                        name.Append(sql[end]);
                        end++;
                    }
                    sb.Append('"').Append(name.ToString().Replace("\"", "\"\"")).Append('"');
                    i = end + 1;
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || char.IsDigit(c))
                {
                    var end = i + 1;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_' || sql[end] == '$'))
                    {
                        end++;
                    }
                    var word = sql.Substring(i, end - i);
                    var next = end;
                    while (next < sql.Length && char.IsWhiteSpace(sql[next]))
                    {
                        next++;
                    }
                    var isFunction = next < sql.Length && sql[next] == '(';
                    var mixedCase = word.Any(char.IsUpper) && word.Any(char.IsLower);
                    if (mixedCase && !isFunction && char.IsLetter(c) && !Keywords.Contains(word))
                    {
                        sb.Append('"').Append(word).Append('"');
                    }
                    else if ((word == "0" || word == "1") && AfterEquals(sb))
                    {
                        // The compact dialect writes bits as 0/1; an untyped '0'/'1' also suits
                        // PostgreSQL booleans (and numbers).
                        sb.Append('\'').Append(word).Append('\'');
                    }
                    else
                    {
                        sb.Append(word);
                    }
                    i = end;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        private static bool AfterEquals(StringBuilder sb)
        {
            var i = sb.Length - 1;
            while (i >= 0 && char.IsWhiteSpace(sb[i]))
            {
                i--;
            }
            if (i < 0)
            {
                return false;
            }
            return (sb[i] == '=' && (i == 0 || "<>!".IndexOf(sb[i - 1]) < 0)) || (sb[i] == '>' && i > 0 && sb[i - 1] == '<');
        }
    }
}
