// Stand-in for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql, not served): turns EF6
// migration operations into PostgreSQL DDL.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Npgsql
{
    /// <summary>
    /// Migration SQL generator for PostgreSQL. Tables keep EF's "schema.table" names, and the schema
    /// is created when a table is created in it. Constraints keep the names EF gives them
    /// ("PK_dbo.EFUser", "FK_dbo.A_dbo.B_X"); indexes, whose names PostgreSQL scopes by schema,
    /// are stored as "table_name" (e.g. "EFMessage_IX_Author_UserId") so that two tables may each
    /// have an IX_UserId. Identifiers longer than PostgreSQL's 63 bytes are shortened with a hash,
    /// the same way when created and when dropped.
    /// </summary>
    public class NpgsqlMigrationSqlGenerator : MigrationSqlGenerator
    {
        private const int MaxIdentifierLength = 63;

        private List<MigrationStatement> _statements;
        private HashSet<string> _createdSchemas;

        /// <summary>Writes the statements for the operations of one migration.</summary>
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            _statements = new List<MigrationStatement>();
            _createdSchemas = new HashSet<string>();
            foreach (var operation in migrationOperations)
            {
                Generate(operation);
            }
            return _statements;
        }

        /// <summary>Dispatches one operation.</summary>
        protected virtual void Generate(MigrationOperation operation)
        {
            switch (operation)
            {
                case CreateTableOperation o:
                    Generate(o);
                    break;
                case DropTableOperation o:
                    Add("DROP TABLE " + Table(o.Name));
                    break;
                case AddColumnOperation o:
                    Generate(o);
                    break;
                case DropColumnOperation o:
                    Generate(o);
                    break;
                case AlterColumnOperation o:
                    Generate(o);
                    break;
                case RenameColumnOperation o:
                    Generate(o);
                    break;
                case RenameTableOperation o:
                    Generate(o);
                    break;
                case MoveTableOperation o:
                    Generate(o);
                    break;
                case CreateIndexOperation o:
                    Generate(o);
                    break;
                case DropIndexOperation o:
                    Generate(o);
                    break;
                case RenameIndexOperation o:
                    Generate(o);
                    break;
                case AddPrimaryKeyOperation o:
                    Generate(o);
                    break;
                case DropPrimaryKeyOperation o:
                    Generate(o);
                    break;
                case AddForeignKeyOperation o:
                    Generate(o);
                    break;
                case DropForeignKeyOperation o:
                    Generate(o);
                    break;
                case SqlOperation o:
                    Add(o.Sql, o.SuppressTransaction);
                    break;
                case HistoryOperation o:
                    Generate(o);
                    break;
                case AlterTableOperation _:
                case NotSupportedOperation _:
                    // Annotation changes only: nothing to do in the database.
                    break;
                default:
                    throw new NotSupportedException("The PostgreSQL migration generator does not support " + operation.GetType().Name + ".");
            }
        }

        private void Generate(CreateTableOperation operation)
        {
            EnsureSchema(operation.Name);
            var lines = operation.Columns.Select(c => "    " + ColumnDefinition(c, false)).ToList();
            if (operation.PrimaryKey != null)
            {
                lines.Add("    CONSTRAINT " + Name(operation.PrimaryKey.Name) + " PRIMARY KEY (" + Columns(operation.PrimaryKey.Columns) + ")");
            }
            Add("CREATE TABLE " + Table(operation.Name) + " (\n" + string.Join(",\n", lines) + "\n)");
        }

        private void Generate(AddColumnOperation operation)
        {
            Add("ALTER TABLE " + Table(operation.Table) + " ADD " + ColumnDefinition(operation.Column, true));
        }

        private void Generate(DropColumnOperation operation)
        {
            Add("ALTER TABLE " + Table(operation.Table) + " DROP COLUMN " + Q(operation.Name));
        }

        private void Generate(AlterColumnOperation operation)
        {
            var column = operation.Column;
            var table = Table(operation.Table);
            var name = Q(column.Name);
            var type = ColumnType(column, false);
            var defaultValue = DefaultValue(column);
            var actions = new List<string> { "ALTER COLUMN " + name + " TYPE " + type + " USING CAST(" + name + " AS " + type + ")" };
            if (defaultValue != null)
            {
                actions.Add("ALTER COLUMN " + name + " SET DEFAULT " + defaultValue);
            }
            else if (!column.IsIdentity)
            {
                actions.Add("ALTER COLUMN " + name + " DROP DEFAULT");
            }
            Add("ALTER TABLE " + table + " " + string.Join(", ", actions));
            if (column.IsNullable == false)
            {
                if (defaultValue != null)
                {
                    Add("UPDATE " + table + " SET " + name + " = " + defaultValue + " WHERE " + name + " IS NULL");
                }
                Add("ALTER TABLE " + table + " ALTER COLUMN " + name + " SET NOT NULL");
            }
            else
            {
                Add("ALTER TABLE " + table + " ALTER COLUMN " + name + " DROP NOT NULL");
            }
        }

        private void Generate(RenameColumnOperation operation)
        {
            Add("ALTER TABLE " + Table(operation.Table) + " RENAME COLUMN " + Q(operation.Name) + " TO " + Q(operation.NewName));
        }

        private void Generate(RenameTableOperation operation)
        {
            string schema, oldName;
            Split(operation.Name, out schema, out oldName);
            var newName = operation.NewName;
            Add("ALTER TABLE " + Table(operation.Name) + " RENAME TO " + Q(newName));

            // Keep the names that later operations derive from the table name: EF's default primary
            // key name and this generator's "table_index" index names.
            var schemaSql = schema == null ? "current_schema()" : NpgsqlTypeNames.String(schema);
            var newTable = schema == null ? Q(newName) : Q(schema) + "." + Q(newName);
            var oldPk = Name("PK_" + (schema == null ? "" : schema + ".") + oldName);
            var newPk = Name("PK_" + (schema == null ? "" : schema + ".") + newName);
            Add("DO $$\nDECLARE r record;\nBEGIN\n"
                + "    IF EXISTS (SELECT 1 FROM pg_constraint c JOIN pg_class t ON t.oid = c.conrelid JOIN pg_namespace n ON n.oid = t.relnamespace"
                + " WHERE n.nspname = " + schemaSql + " AND t.relname = " + NpgsqlTypeNames.String(newName)
                + " AND c.conname = " + NpgsqlTypeNames.String(Unquote(oldPk)) + ") THEN\n"
                + "        ALTER TABLE " + newTable + " RENAME CONSTRAINT " + oldPk + " TO " + newPk + ";\n"
                + "    END IF;\n"
                + "    FOR r IN SELECT indexname FROM pg_indexes WHERE schemaname = " + schemaSql + " AND tablename = " + NpgsqlTypeNames.String(newName)
                + " AND left(indexname, " + (oldName.Length + 1).ToString(CultureInfo.InvariantCulture) + ") = " + NpgsqlTypeNames.String(oldName + "_") + " LOOP\n"
                + "        EXECUTE format('ALTER INDEX %I.%I RENAME TO %I', " + schemaSql + ", r.indexname, "
                + NpgsqlTypeNames.String(newName + "_") + " || substr(r.indexname, " + (oldName.Length + 2).ToString(CultureInfo.InvariantCulture) + "));\n"
                + "    END LOOP;\nEND $$");
        }

        private void Generate(MoveTableOperation operation)
        {
            string schema, name;
            Split(operation.Name, out schema, out name);
            EnsureSchema(operation.NewSchema + "." + name);
            Add("ALTER TABLE " + Table(operation.Name) + " SET SCHEMA " + Q(operation.NewSchema));
        }

        private void Generate(CreateIndexOperation operation)
        {
            Add("CREATE " + (operation.IsUnique ? "UNIQUE " : "") + "INDEX " + IndexName(operation.Table, operation.Name)
                + " ON " + Table(operation.Table) + " (" + Columns(operation.Columns) + ")");
        }

        private void Generate(DropIndexOperation operation)
        {
            Add("DROP INDEX " + QualifiedIndexName(operation.Table, operation.Name));
        }

        private void Generate(RenameIndexOperation operation)
        {
            Add("ALTER INDEX " + QualifiedIndexName(operation.Table, operation.Name) + " RENAME TO " + IndexName(operation.Table, operation.NewName));
        }

        private void Generate(AddPrimaryKeyOperation operation)
        {
            Add("ALTER TABLE " + Table(operation.Table) + " ADD CONSTRAINT " + Name(operation.Name) + " PRIMARY KEY (" + Columns(operation.Columns) + ")");
        }

        private void Generate(DropPrimaryKeyOperation operation)
        {
            Add("ALTER TABLE " + Table(operation.Table) + " DROP CONSTRAINT " + Name(operation.Name));
        }

        private void Generate(AddForeignKeyOperation operation)
        {
            var sql = "ALTER TABLE " + Table(operation.DependentTable) + " ADD CONSTRAINT " + Name(operation.Name)
                + " FOREIGN KEY (" + Columns(operation.DependentColumns) + ") REFERENCES " + Table(operation.PrincipalTable);
            if (operation.PrincipalColumns.Count > 0)
            {
                sql += " (" + Columns(operation.PrincipalColumns) + ")";
            }
            if (operation.CascadeDelete)
            {
                sql += " ON DELETE CASCADE";
            }
            Add(sql);
        }

        private void Generate(DropForeignKeyOperation operation)
        {
            Add("ALTER TABLE " + Table(operation.DependentTable) + " DROP CONSTRAINT " + Name(operation.Name));
        }

        private void Generate(HistoryOperation operation)
        {
            foreach (var tree in operation.CommandTrees)
            {
                List<NpgsqlParameter> parameters;
                Add(NpgsqlSqlGenerator.Generate(tree, false, out parameters));
            }
        }

        // ----- columns -----

        private string ColumnDefinition(ColumnModel column, bool addingToExistingTable)
        {
            var sql = Q(column.Name) + " " + ColumnType(column, true);
            if (column.IsNullable == false)
            {
                sql += " NOT NULL";
            }
            var defaultValue = DefaultValue(column);
            if (defaultValue == null && column.IsIdentity && column.Type == PrimitiveTypeKind.Guid)
            {
                defaultValue = "gen_random_uuid()";
            }
            if (defaultValue == null && addingToExistingTable && column.IsNullable == false && !column.IsIdentity)
            {
                // Existing rows get the CLR default, as EF does on SQL Server.
                defaultValue = NpgsqlTypeNames.Literal(column.ClrDefaultValue, column.Type);
            }
            if (defaultValue != null)
            {
                sql += " DEFAULT " + defaultValue;
            }
            return sql;
        }

        private static string DefaultValue(ColumnModel column)
        {
            if (!string.IsNullOrWhiteSpace(column.DefaultValueSql))
            {
                return column.DefaultValueSql;
            }
            if (column.DefaultValue != null)
            {
                return NpgsqlTypeNames.Literal(column.DefaultValue, NpgsqlTypeNames.KindOf(column.DefaultValue));
            }
            return null;
        }

        /// <summary>The PostgreSQL type of a column; identity integers become serial types when
        /// the column is created.</summary>
        protected virtual string ColumnType(ColumnModel column, bool creating)
        {
            if (creating && column.IsIdentity)
            {
                switch (column.Type)
                {
                    case PrimitiveTypeKind.Int16: return "smallserial";
                    case PrimitiveTypeKind.Int32: return "serial";
                    case PrimitiveTypeKind.Int64: return "bigserial";
                }
            }
            if (!string.IsNullOrWhiteSpace(column.StoreType))
            {
                var storeType = column.StoreType.Trim();
                if (storeType.IndexOf('(') < 0)
                {
                    switch (storeType.ToLowerInvariant())
                    {
                        case "varchar":
                        case "character varying":
                        case "bpchar":
                        case "char":
                        case "character":
                            return column.MaxLength.HasValue ? storeType + "(" + column.MaxLength.Value.ToString(CultureInfo.InvariantCulture) + ")" : storeType;
                        case "numeric":
                        case "decimal":
                            return storeType + "(" + (column.Precision ?? 18).ToString(CultureInfo.InvariantCulture) + "," + (column.Scale ?? 2).ToString(CultureInfo.InvariantCulture) + ")";
                    }
                }
                return storeType;
            }
            switch (column.Type)
            {
                case PrimitiveTypeKind.String:
                    if (column.MaxLength.HasValue)
                    {
                        return (column.IsFixedLength == true ? "char(" : "varchar(") + column.MaxLength.Value.ToString(CultureInfo.InvariantCulture) + ")";
                    }
                    return "text";
                case PrimitiveTypeKind.Decimal:
                    return "numeric(" + (column.Precision ?? 18).ToString(CultureInfo.InvariantCulture) + "," + (column.Scale ?? 2).ToString(CultureInfo.InvariantCulture) + ")";
                default:
                    return NpgsqlTypeNames.SqlType(column.Type);
            }
        }

        // ----- names -----

        private void Add(string sql, bool suppressTransaction = false)
        {
            _statements.Add(new MigrationStatement { Sql = sql, SuppressTransaction = suppressTransaction, BatchTerminator = ";" });
        }

        private void EnsureSchema(string qualifiedName)
        {
            string schema, name;
            Split(qualifiedName, out schema, out name);
            if (schema != null && _createdSchemas.Add(schema))
            {
                Add("CREATE SCHEMA IF NOT EXISTS " + Q(schema));
            }
        }

        private static void Split(string qualifiedName, out string schema, out string name)
        {
            var dot = qualifiedName.IndexOf('.');
            if (dot < 0)
            {
                schema = null;
                name = qualifiedName;
            }
            else
            {
                schema = qualifiedName.Substring(0, dot);
                name = qualifiedName.Substring(dot + 1);
            }
        }

        private static string Q(string identifier)
        {
            return NpgsqlTypeNames.Quote(identifier);
        }

        private static string Unquote(string quoted)
        {
            return quoted.Substring(1, quoted.Length - 2).Replace("\"\"", "\"");
        }

        /// <summary>"schema"."table" for "schema.table", or "table" alone.</summary>
        protected static string Table(string qualifiedName)
        {
            string schema, name;
            Split(qualifiedName, out schema, out name);
            return schema == null ? Q(name) : Q(schema) + "." + Q(name);
        }

        private static string Columns(IEnumerable<string> columns)
        {
            return string.Join(", ", columns.Select(Q));
        }

        /// <summary>A constraint or index name, shortened with a hash past 63 bytes.</summary>
        protected static string Name(string name)
        {
            if (Encoding.UTF8.GetByteCount(name) <= MaxIdentifierLength)
            {
                return Q(name);
            }
            string hash;
            using (var md5 = MD5.Create())
            {
                hash = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(name)).Take(4).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
            }
            var prefix = name;
            while (Encoding.UTF8.GetByteCount(prefix) > MaxIdentifierLength - 9)
            {
                prefix = prefix.Substring(0, prefix.Length - 1);
            }
            return Q(prefix + "_" + hash);
        }

        private static string IndexName(string table, string index)
        {
            string schema, name;
            Split(table, out schema, out name);
            return Name(name + "_" + index);
        }

        private static string QualifiedIndexName(string table, string index)
        {
            string schema, name;
            Split(table, out schema, out name);
            return schema == null ? IndexName(table, index) : Q(schema) + "." + IndexName(table, index);
        }
    }
}
