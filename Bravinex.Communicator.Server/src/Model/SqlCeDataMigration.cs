using Bravinex.Communicator.DAL.Concrete;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Bravinex.Communicator.Server.Model
{
    /// <summary>
    /// Copies the messenger's data from the SQL Server Compact database into the PostgreSQL one,
    /// keeping every key, and moves PostgreSQL's identity sequences past the copied keys.
    /// </summary>
    public static class SqlCeDataMigration
    {
        /// <summary>
        /// Tables in an order that inserts each row after the rows it refers to; the columns in
        /// ForeignKeysSetLater close the two cycles and are copied once every table is.
        /// </summary>
        private static readonly string[] Tables =
        {
            "EFOrganizationalUnit", "EFUserGroup", "EFUser", "EFUserGroupUser", "EFStatement", "EFStatementSignature",
            "EFWelcomeMessage", "EFImage", "EFConfig", "EFFavoriteContacts", "EFContact", "EFConversation",
            "EFUserConversation", "EFMessage", "EFReceiving", "EFCalendar", "EFCalendarPermission",
            "EFAppointmentCycle", "EFAppointment", "EFAppointmentParticipant"
        };

        private static readonly Dictionary<string, (string Key, string Column)> ForeignKeysSetLater = new Dictionary<string, (string, string)>
        {
            ["EFOrganizationalUnit"] = ("Id", "ParentId"),
            ["EFUser"] = ("UserId", "AccountImage_ImageId"),
        };

        /// <summary>
        /// Replaces the PostgreSQL database's rows with the compact database's, in one transaction.
        /// </summary>
        public static void Migrate()
        {
            using (var source = MessengerContextFactory.CreateSqlCe())
            using (var target = MessengerContextFactory.CreatePostgreSql())
            {
                source.Database.Initialize(false);
                target.Database.Initialize(false);
                var from = source.Database.Connection;
                var to = target.Database.Connection;
                from.Open();
                to.Open();
                using (var transaction = to.BeginTransaction())
                {
                    foreach (var deferred in ForeignKeysSetLater)
                        Execute(to, transaction, $"UPDATE dbo.\"{deferred.Key}\" SET \"{deferred.Value.Column}\" = NULL");
                    foreach (var table in Tables.Reverse())
                        Execute(to, transaction, $"DELETE FROM dbo.\"{table}\"");

                    var later = new List<(string Table, object Key, object Value)>();
                    foreach (var table in Tables)
                        CopyTable(from, to, transaction, table, later);
                    foreach (var (table, key, value) in later)
                    {
                        var (keyColumn, column) = ForeignKeysSetLater[table];
                        Execute(to, transaction, $"UPDATE dbo.\"{table}\" SET \"{column}\" = @p0 WHERE \"{keyColumn}\" = @p1", value, key);
                    }
                    ResetSequences(to, transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Moves every identity sequence of the PostgreSQL database past its table's largest key,
        /// so that rows added after a copy get new keys.
        /// </summary>
        public static void FixSequences()
        {
            using (var target = MessengerContextFactory.CreatePostgreSql())
            {
                target.Database.Initialize(false);
                var connection = target.Database.Connection;
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    ResetSequences(connection, transaction);
                    transaction.Commit();
                }
            }
        }

        private static void CopyTable(DbConnection from, DbConnection to, DbTransaction transaction, string table, List<(string, object, object)> later)
        {
            ForeignKeysSetLater.TryGetValue(table, out var deferred);
            using (var select = from.CreateCommand())
            {
                select.CommandText = $"SELECT * FROM {table}";
                using (var reader = select.ExecuteReader())
                {
                    var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                    var insert = $"INSERT INTO dbo.\"{table}\" ({string.Join(", ", columns.Select(c => $"\"{c}\""))}) " +
                                 $"VALUES ({string.Join(", ", columns.Select((c, i) => "@p" + i))})";
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        if (deferred.Column != null)
                        {
                            var index = columns.IndexOf(deferred.Column);
                            if (values[index] != System.DBNull.Value)
                                later.Add((table, values[columns.IndexOf(deferred.Key)], values[index]));
                            values[index] = System.DBNull.Value;
                        }
                        Execute(to, transaction, insert, values);
                    }
                }
            }
        }

        private static void ResetSequences(DbConnection connection, DbTransaction transaction)
        {
            var sequences = new List<(string Table, string Column)>();
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "SELECT table_name, column_name FROM information_schema.columns " +
                                      "WHERE table_schema = 'dbo' AND column_default LIKE 'nextval%'";
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        sequences.Add((reader.GetString(0), reader.GetString(1)));
            }
            foreach (var (table, column) in sequences)
                Execute(connection, transaction,
                    $"SELECT setval(pg_get_serial_sequence('dbo.\"{table}\"', '{column}'), COALESCE(MAX(\"{column}\"), 0) + 1, false) FROM dbo.\"{table}\"");
        }

        private static void Execute(DbConnection connection, DbTransaction transaction, string sql, params object[] values)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                for (var i = 0; i < values.Length; i++)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
