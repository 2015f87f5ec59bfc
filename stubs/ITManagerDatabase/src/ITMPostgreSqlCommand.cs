// Stand-in for the SQL Server commands of ITManager's database (another product's, not available):
// a command of ITMPostgreSqlConnection, wrapping Npgsql's, that rewrites the SQL Server dialect
// LINQ to SQL writes into PostgreSQL's.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace ITManagerDatabase
{
    /// <summary>
    /// A command on an ITMPostgreSqlConnection. Its text is SQL Server's (LINQ to SQL's queries and
    /// inserts, and the text given to DataContext.ExecuteQuery); the wrapped Npgsql command gets it
    /// through ToPostgreSql. Parameters are Npgsql's, named @p0 and so on as LINQ to SQL names them.
    /// </summary>
    public sealed class ITMPostgreSqlCommand : DbCommand
    {
        /// <summary>
        /// What LINQ to SQL (SQL Server 2005 and later) writes after an INSERT to read the new
        /// identity value, as a second statement of the same command.
        /// </summary>
        private static readonly Regex ScopeIdentity = new Regex(
            @"\s*SELECT\s+CONVERT\s*\(\s*Int\s*,\s*SCOPE_IDENTITY\s*\(\s*\)\s*\)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Words never quoted by ToPostgreSql, whatever their case.
        /// </summary>
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "all", "and", "as", "asc", "between", "by", "case", "cross", "delete", "desc", "distinct", "else",
            "end", "exists", "from", "full", "group", "having", "in", "inner", "insert", "into", "is", "join",
            "left", "like", "not", "null", "on", "or", "order", "outer", "right", "select", "set", "then",
            "top", "union", "update", "values", "when", "where",
        };

        /// <summary>
        /// SQL Server functions LINQ to SQL writes, by PostgreSQL's name for them: a char compared
        /// in C# is compared as UNICODE(column) with a number, and NCHAR(n) makes a char.
        /// </summary>
        private static readonly Dictionary<string, string> Functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "UNICODE", "ascii" },
            { "NCHAR", "chr" },
        };

        private string commandText = "";
        private ITMPostgreSqlConnection connection;
        private ITMPostgreSqlTransaction transaction;

        /// <summary>
        /// Wraps an Npgsql command.
        /// </summary>
        public ITMPostgreSqlCommand(NpgsqlCommand inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// The wrapped Npgsql command.
        /// </summary>
        public NpgsqlCommand Inner { get; }

        /// <summary>
        /// The SQL Server text as given; the wrapped command gets ToPostgreSql's rewriting of it.
        /// </summary>
        public override string CommandText
        {
            get
            {
                return this.commandText;
            }
            set
            {
                this.commandText = value ?? "";
                this.Inner.CommandText = ToPostgreSql(this.commandText);
            }
        }

        public override int CommandTimeout
        {
            get { return this.Inner.CommandTimeout; }
            set { this.Inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return this.Inner.CommandType; }
            set { this.Inner.CommandType = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return this.Inner.UpdatedRowSource; }
            set { this.Inner.UpdatedRowSource = value; }
        }

        public override bool DesignTimeVisible
        {
            get { return this.Inner.DesignTimeVisible; }
            set { this.Inner.DesignTimeVisible = value; }
        }

        protected override DbConnection DbConnection
        {
            get
            {
                return this.connection;
            }
            set
            {
                this.connection = (ITMPostgreSqlConnection)value;
                this.Inner.Connection = this.connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get
            {
                return this.transaction;
            }
            set
            {
                this.transaction = (ITMPostgreSqlTransaction)value;
                this.Inner.Transaction = this.transaction?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => this.Inner.Parameters;

        public override void Cancel()
        {
            this.Inner.Cancel();
        }

        public override int ExecuteNonQuery()
        {
            return this.Inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return this.Inner.ExecuteScalar();
        }

        public override void Prepare()
        {
            this.Inner.Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            return this.Inner.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return this.Inner.ExecuteReader(behavior);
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
        /// Rewrites the SQL Server dialect LINQ to SQL writes into PostgreSQL's:
        /// [Name] becomes "Name" (ITManager's names keep their case in the stand-in database);
        /// a bare name in mixed case (ast.Resource, UserPassword, but not a keyword or a function
        /// name before "(") is quoted too, since SQL Server matches names without regard to case
        /// while PostgreSQL folds bare names to lower case;
        /// a bit literal 0 or 1 right after "=" or "&lt;&gt;" becomes '0' or '1', which PostgreSQL
        /// reads as a boolean or a number as the other side needs;
        /// SELECT TOP (n) ... becomes SELECT ... LIMIT n (at the end of that SELECT);
        /// UNICODE(x) becomes ascii(x) (the code point, in a UTF8 database) and NCHAR(n) chr(n);
        /// and the "SELECT CONVERT(Int,SCOPE_IDENTITY())" after an INSERT becomes a statement of
        /// its own reading lastval(), the value the identity column's sequence gave the row.
        /// '...' literals, "..." names, @parameters and comments are left alone. For example
        /// "SELECT TOP (1) [t0].[Name] FROM [ast].[Resource] AS [t0] WHERE NOT ([t0].[Deleted] = 1)"
        /// becomes "SELECT "t0"."Name" FROM "ast"."Resource" AS "t0" WHERE NOT ("t0"."Deleted" = '1') LIMIT 1".
        /// </summary>
        public static string ToPostgreSql(string sql)
        {
            sql = ScopeIdentity.Replace(sql ?? "", ";\nSELECT CAST(lastval() AS integer)");
            var tokens = Tokenize(sql);
            var sb = new StringBuilder(sql.Length + 16);
            // LIMIT to add where the SELECT that had TOP ends, by parenthesis depth.
            var limits = new Dictionary<int, string>();
            var depth = 0;
            for (var i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                switch (token.Kind)
                {
                    case TokenKind.Bracketed:
                        sb.Append('"').Append(token.Text.Replace("\"", "\"\"")).Append('"');
                        break;
                    case TokenKind.Word:
                        var next = NextSignificant(tokens, i);
                        var isFunction = next >= 0 && tokens[next].Text == "(";
                        string function;
                        if (isFunction && Functions.TryGetValue(token.Text, out function))
                        {
                            sb.Append(function);
                        }
                        else if (token.Text.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                        {
                            sb.Append(token.Text);
                            i = TakeTop(tokens, i, depth, limits, sb);
                        }
                        else if (token.Text.Any(char.IsUpper) && token.Text.Any(char.IsLower) && !isFunction && !Keywords.Contains(token.Text))
                        {
                            sb.Append('"').Append(token.Text).Append('"');
                        }
                        else
                        {
                            sb.Append(token.Text);
                        }

                        break;
                    case TokenKind.Number:
                        if ((token.Text == "0" || token.Text == "1") && AfterEquals(sb))
                        {
                            sb.Append('\'').Append(token.Text).Append('\'');
                        }
                        else
                        {
                            sb.Append(token.Text);
                        }

                        break;
                    case TokenKind.Symbol:
                        if (token.Text == "(")
                        {
                            depth++;
                        }
                        else if (token.Text == ")" || token.Text == ";")
                        {
                            AppendLimit(sb, limits, depth);
                            if (token.Text == ")")
                            {
                                depth--;
                            }
                        }

                        sb.Append(token.Text);
                        break;
                    default:
                        sb.Append(token.Text);
                        break;
                }
            }

            AppendLimit(sb, limits, depth);
            return sb.ToString();
        }

        /// <summary>
        /// After the SELECT at tokens[select]: when ["DISTINCT"] "TOP" "(" n ")" (or TOP n) follows,
        /// writes out the DISTINCT, notes LIMIT n for this depth and returns the index of the TOP
        /// clause's last token; otherwise returns select, and the tokens after it are read as usual.
        /// </summary>
        private static int TakeTop(List<Token> tokens, int select, int depth, Dictionary<int, string> limits, StringBuilder sb)
        {
            var i = NextSignificant(tokens, select);
            var distinct = i >= 0 && tokens[i].Text.Equals("DISTINCT", StringComparison.OrdinalIgnoreCase);
            if (distinct)
            {
                i = NextSignificant(tokens, i);
            }

            if (i < 0 || !tokens[i].Text.Equals("TOP", StringComparison.OrdinalIgnoreCase))
            {
                return select;
            }

            var start = NextSignificant(tokens, i);
            if (start < 0)
            {
                return select;
            }

            int last;
            string count;
            if (tokens[start].Text == "(")
            {
                var open = 0;
                for (last = start; last < tokens.Count; last++)
                {
                    open += tokens[last].Text == "(" ? 1 : tokens[last].Text == ")" ? -1 : 0;
                    if (open == 0)
                    {
                        break;
                    }
                }

                if (last >= tokens.Count)
                {
                    return select;
                }

                count = ToPostgreSql(string.Concat(tokens.Skip(start + 1).Take(last - start - 1).Select(t => t.Raw)));
            }
            else
            {
                last = start;
                count = tokens[start].Raw;
            }

            limits[depth] = count.Trim();
            if (distinct)
            {
                sb.Append(" DISTINCT");
            }

            return last;
        }

        private static void AppendLimit(StringBuilder sb, Dictionary<int, string> limits, int depth)
        {
            string count;
            if (limits.TryGetValue(depth, out count))
            {
                limits.Remove(depth);
                while (sb.Length > 0 && char.IsWhiteSpace(sb[sb.Length - 1]))
                {
                    sb.Length--;
                }

                sb.Append(" LIMIT ").Append(count);
            }
        }

        private static int NextSignificant(List<Token> tokens, int i)
        {
            for (var j = i + 1; j < tokens.Count; j++)
            {
                if (tokens[j].Kind != TokenKind.Space && tokens[j].Kind != TokenKind.Comment)
                {
                    return j;
                }
            }

            return -1;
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

        private enum TokenKind
        {
            Space,
            Comment,
            Literal,
            Bracketed,
            Word,
            Number,
            Symbol,
            Other
        }

        private sealed class Token
        {
            public Token(TokenKind kind, string text, string raw)
            {
                this.Kind = kind;
                this.Text = text;
                this.Raw = raw;
            }

            public TokenKind Kind { get; }

            /// <summary>
            /// The text; for a [Name] the name alone, "]]" read as "]".
            /// </summary>
            public string Text { get; }

            /// <summary>
            /// The text as written.
            /// </summary>
            public string Raw { get; }
        }

        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            var i = 0;
            while (i < sql.Length)
            {
                var c = sql[i];
                var start = i;
                TokenKind kind;
                string text = null;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i]))
                    {
                        i++;
                    }

                    kind = TokenKind.Space;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    i = sql.IndexOf('\n', i);
                    i = i < 0 ? sql.Length : i;
                    kind = TokenKind.Comment;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    i = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = i < 0 ? sql.Length : i + 2;
                    kind = TokenKind.Comment;
                }
                else if (c == '\'' || c == '"' || c == '[')
                {
                    var close = c == '[' ? ']' : c;
                    var name = new StringBuilder();
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == close)
                            {
                                name.Append(close);
                                i += 2;
                                continue;
                            }

                            i++;
                            break;
                        }

                        name.Append(sql[i]);
                        i++;
                    }

                    kind = c == '[' ? TokenKind.Bracketed : TokenKind.Literal;
                    text = c == '[' ? name.ToString() : null;
                }
                else if (c == '@')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@'))
                    {
                        i++;
                    }

                    kind = TokenKind.Other;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$'))
                    {
                        i++;
                    }

                    kind = TokenKind.Word;
                }
                else if (char.IsDigit(c))
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'))
                    {
                        i++;
                    }

                    kind = TokenKind.Number;
                }
                else
                {
                    i++;
                    kind = c == '(' || c == ')' || c == ';' ? TokenKind.Symbol : TokenKind.Other;
                }

                var raw = sql.Substring(start, i - start);
                tokens.Add(new Token(kind, text ?? raw, raw));
            }

            return tokens;
        }
    }
}
