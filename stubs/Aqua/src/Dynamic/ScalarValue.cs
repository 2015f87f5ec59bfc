// Stand-in for the Aqua library (not served): text form of the scalar values a DynamicObject carries.
using System;
using System.Globalization;

namespace Aqua.Dynamic
{
    /// <summary>
    /// Writes scalar values as invariant text and reads them back. Scalars are strings,
    /// primitives, decimal, DateTime, DateTimeOffset, TimeSpan, Guid, byte[], enums and the
    /// nullable forms of these.
    /// </summary>
    internal static class ScalarValue
    {
        /// <summary>
        /// True when values of <paramref name="type"/> travel as text.
        /// </summary>
        public static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive
                || type.IsEnum
                || type == typeof(string)
                || type == typeof(decimal)
                || type == typeof(DateTime)
                || type == typeof(DateTimeOffset)
                || type == typeof(TimeSpan)
                || type == typeof(Guid)
                || type == typeof(byte[]);
        }

        /// <summary>
        /// Writes a non-null scalar as text.
        /// </summary>
        public static string ToText(object value)
        {
            switch (value)
            {
                case string s:
                    return s;
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                case Enum e:
                    return Convert.ToString(Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()), CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                case DateTime dt:
                    return dt.ToString("o", CultureInfo.InvariantCulture);
                case DateTimeOffset dto:
                    return dto.ToString("o", CultureInfo.InvariantCulture);
                case TimeSpan ts:
                    return ts.ToString("c", CultureInfo.InvariantCulture);
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads text written by <see cref="ToText"/> as a value of <paramref name="type"/>
        /// (nullable types give their underlying value); null text gives null.
        /// </summary>
        public static object FromText(string text, Type type)
        {
            if (text == null)
            {
                return null;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }

            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(text);
            }

            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ChangeType(text, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
            }

            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (type == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (type == typeof(TimeSpan))
            {
                return TimeSpan.ParseExact(text, "c", CultureInfo.InvariantCulture);
            }

            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }

            if (type == typeof(char))
            {
                return text[0];
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
