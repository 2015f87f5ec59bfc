// Stand-in for the EF6 provider for PostgreSQL (EntityFramework6.Npgsql, not served): store type
// names, parameter types and literals shared by the SQL and migration generators.
using System;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Text;
using NpgsqlTypes;

namespace Npgsql
{
    /// <summary>
    /// PostgreSQL type names, Npgsql parameter types, quoting and literals for EDM and store types.
    /// </summary>
    internal static class NpgsqlTypeNames
    {
        /// <summary>Quotes an identifier: "Name" with embedded quotes doubled.</summary>
        public static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>The PostgreSQL type (with facets) to CAST to for a type usage.</summary>
        public static string SqlType(TypeUsage type)
        {
            var primitive = type.EdmType as PrimitiveType;
            if (primitive == null)
            {
                throw new NotSupportedException("No PostgreSQL type for " + type.EdmType.FullName + ".");
            }
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.String:
                    return "text";
                case PrimitiveTypeKind.Decimal:
                    {
                        Facet precision, scale;
                        if (type.Facets.TryGetValue("Precision", false, out precision) && precision.Value != null && !precision.IsUnbounded
                            && type.Facets.TryGetValue("Scale", false, out scale) && scale.Value != null && !scale.IsUnbounded)
                        {
                            return "numeric(" + precision.Value + "," + scale.Value + ")";
                        }
                        return "numeric";
                    }
                default:
                    return SqlType(primitive.PrimitiveTypeKind);
            }
        }

        /// <summary>The PostgreSQL type for a primitive kind, without facets.</summary>
        public static string SqlType(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.Binary: return "bytea";
                case PrimitiveTypeKind.Boolean: return "boolean";
                case PrimitiveTypeKind.Byte: return "smallint";
                case PrimitiveTypeKind.SByte: return "smallint";
                case PrimitiveTypeKind.Int16: return "smallint";
                case PrimitiveTypeKind.Int32: return "integer";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Single: return "real";
                case PrimitiveTypeKind.Double: return "double precision";
                case PrimitiveTypeKind.Decimal: return "numeric";
                case PrimitiveTypeKind.String: return "text";
                case PrimitiveTypeKind.DateTime: return "timestamp";
                case PrimitiveTypeKind.Time: return "interval";
                case PrimitiveTypeKind.Guid: return "uuid";
                default: throw new NotSupportedException("No PostgreSQL type for " + kind + ".");
            }
        }

        /// <summary>The Npgsql parameter type for a type usage (store or EDM).</summary>
        public static NpgsqlDbType DbType(TypeUsage type)
        {
            var primitive = type.EdmType as PrimitiveType;
            if (primitive == null)
            {
                throw new NotSupportedException("No parameter type for " + type.EdmType.FullName + ".");
            }
            switch (primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16: return NpgsqlDbType.Smallint;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Int64: return NpgsqlDbType.Bigint;
                case PrimitiveTypeKind.Single: return NpgsqlDbType.Real;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.Decimal: return NpgsqlDbType.Numeric;
                case PrimitiveTypeKind.String:
                    return primitive.Name == "varchar" ? NpgsqlDbType.Varchar : primitive.Name == "bpchar" ? NpgsqlDbType.Char : NpgsqlDbType.Text;
                case PrimitiveTypeKind.DateTime: return NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.Time: return NpgsqlDbType.Interval;
                case PrimitiveTypeKind.Guid: return NpgsqlDbType.Uuid;
                default: throw new NotSupportedException("No parameter type for " + primitive.PrimitiveTypeKind + ".");
            }
        }

        /// <summary>A PostgreSQL literal for a CLR value; kind says which type it stands for.</summary>
        public static string Literal(object value, PrimitiveTypeKind kind)
        {
            if (value == null || value is DBNull)
            {
                return "CAST(NULL AS " + SqlType(kind) + ")";
            }
            switch (kind)
            {
                case PrimitiveTypeKind.Boolean:
                    return (bool)value ? "TRUE" : "FALSE";
                case PrimitiveTypeKind.Int32:
                    {
                        var s = Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                        return s.StartsWith("-", StringComparison.Ordinal) ? "(" + s + ")" : s;
                    }
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int64:
                    return "CAST(" + Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + " AS " + SqlType(kind) + ")";
                case PrimitiveTypeKind.Decimal:
                    return "CAST(" + Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + " AS numeric)";
                case PrimitiveTypeKind.Double:
                case PrimitiveTypeKind.Single:
                    {
                        var d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                        var text = double.IsNaN(d) ? "'NaN'" : double.IsPositiveInfinity(d) ? "'Infinity'" : double.IsNegativeInfinity(d) ? "'-Infinity'" : d.ToString("R", CultureInfo.InvariantCulture);
                        return "CAST(" + text + " AS " + SqlType(kind) + ")";
                    }
                case PrimitiveTypeKind.String:
                    return String(Convert.ToString(value, CultureInfo.InvariantCulture));
                case PrimitiveTypeKind.Guid:
                    return "CAST('" + ((Guid)value).ToString("D") + "' AS uuid)";
                case PrimitiveTypeKind.DateTime:
                    return "CAST('" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "' AS timestamp)";
                case PrimitiveTypeKind.Time:
                    return "CAST('" + (((TimeSpan)value).Ticks / 10).ToString(CultureInfo.InvariantCulture) + " microseconds' AS interval)";
                case PrimitiveTypeKind.Binary:
                    {
                        var bytes = (byte[])value;
                        var sb = new StringBuilder("decode('", bytes.Length * 2 + 16);
                        foreach (var b in bytes)
                        {
                            sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
                        }
                        return sb.Append("', 'hex')").ToString();
                    }
                default:
                    throw new NotSupportedException("No PostgreSQL literal for " + kind + ".");
            }
        }

        /// <summary>A string literal; uses E'' when backslashes are present so that it reads the
        /// same whatever standard_conforming_strings is.</summary>
        public static string String(string value)
        {
            var quoted = value.Replace("'", "''");
            if (quoted.IndexOf('\\') >= 0)
            {
                return "E'" + quoted.Replace("\\", "\\\\") + "'";
            }
            return "'" + quoted + "'";
        }

        /// <summary>The primitive kind of a CLR value (enums by their underlying type).</summary>
        public static PrimitiveTypeKind KindOf(object value)
        {
            var type = value.GetType();
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return PrimitiveTypeKind.Boolean;
                case TypeCode.Byte: return PrimitiveTypeKind.Byte;
                case TypeCode.SByte: return PrimitiveTypeKind.SByte;
                case TypeCode.Int16: return PrimitiveTypeKind.Int16;
                case TypeCode.Int32: return PrimitiveTypeKind.Int32;
                case TypeCode.Int64: return PrimitiveTypeKind.Int64;
                case TypeCode.Single: return PrimitiveTypeKind.Single;
                case TypeCode.Double: return PrimitiveTypeKind.Double;
                case TypeCode.Decimal: return PrimitiveTypeKind.Decimal;
                case TypeCode.String: return PrimitiveTypeKind.String;
                case TypeCode.DateTime: return PrimitiveTypeKind.DateTime;
            }
            if (type == typeof(Guid))
            {
                return PrimitiveTypeKind.Guid;
            }
            if (type == typeof(byte[]))
            {
                return PrimitiveTypeKind.Binary;
            }
            if (type == typeof(TimeSpan))
            {
                return PrimitiveTypeKind.Time;
            }
            throw new NotSupportedException("No PostgreSQL literal for values of type " + type + ".");
        }
    }
}
